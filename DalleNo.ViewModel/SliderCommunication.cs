using System;
using Microsoft.FSharp.Control;

namespace DalleNo.ViewModel
{
    /// <summary>
    /// The link from AppState to the track mode slider: Available carries the agent that takes
    /// (maximum, minimum, value) for the slider.
    /// </summary>
    public abstract class SliderCommunication
    {
        internal SliderCommunication() { }

        public static SliderCommunication NewAvailable(FSharpMailboxProcessor<Tuple<double, double, double>> item) => new Available(item);

        public sealed class Available : SliderCommunication
        {
            internal readonly FSharpMailboxProcessor<Tuple<double, double, double>> item;
            internal Available(FSharpMailboxProcessor<Tuple<double, double, double>> item) { this.item = item; }
            public FSharpMailboxProcessor<Tuple<double, double, double>> Item => item;
        }
    }
}
