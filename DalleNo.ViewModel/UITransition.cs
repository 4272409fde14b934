using System.Collections.Generic;
using System.Threading;
using Microsoft.FSharp.Core;
using DalleNo.SharedKernel;
using Xamarin.Forms;

namespace DalleNo.ViewModel
{
    /// <summary>
    /// The map screen's content changes, posted on MessagingCenter with the transition as sender and
    /// the key empty; MapViewModel.subscribe handles them.
    /// </summary>
    public static class UITransition
    {
        public static string empty => "";

        public static void hideContent() =>
            MessagingCenter.Send<ContentTransition>(ContentTransition.HideContent, empty);

        public static void showLocationAndChangeZoom(Coordinate location, double zoom) =>
            MessagingCenter.Send<ContentTransition>(new ContentTransition.ShowLocationAndChangeZoom(location, zoom), empty);

        public static FSharpFunc<View, Unit> showDalleNoContent { get; } = FSharpFunc<View, Unit>.FromConverter(view =>
        {
            MessagingCenter.Send<ContentTransition>(new ContentTransition.ShowDalleNoContent(view), empty);
            return null;
        });

        public abstract class ContentTransition
        {
            public static class Tags
            {
                public const int HideContent = 0;
                public const int ShowLocation = 1;
                public const int ShowLocationAndChangeZoom = 2;
                public const int ShowDalleNoContent = 3;
                public const int ShowAd = 4;
                public const int ShowPointAd = 5;
                public const int ShowTrackAd = 6;
                public const int ShowPointTrackAd = 7;
                public const int ShowForecast = 8;
                public const int ShowPointForecast = 9;
            }

            internal ContentTransition(int tag) { Tag = tag; }

            public int Tag { get; }

            public static ContentTransition HideContent { get; } = new Empty(Tags.HideContent);
            public static ContentTransition ShowForecast { get; } = new Empty(Tags.ShowForecast);
            public static ContentTransition ShowPointForecast { get; } = new Empty(Tags.ShowPointForecast);

            public static ContentTransition NewShowAd(string item1, CancellationTokenSource item2) => new ShowAd(item1, item2);
            public static ContentTransition NewShowPointAd(string item1, CancellationTokenSource item2) => new ShowPointAd(item1, item2);

            public bool IsShowAd => Tag == Tags.ShowAd;
            public bool IsShowPointAd => Tag == Tags.ShowPointAd;

            internal sealed class Empty : ContentTransition
            {
                internal Empty(int tag) : base(tag) { }
            }

            public class ShowLocation : ContentTransition
            {
                internal ShowLocation(Coordinate item) : base(Tags.ShowLocation) { Item = item; }
                public Coordinate Item { get; }
            }

            public class ShowLocationAndChangeZoom : ContentTransition
            {
                internal ShowLocationAndChangeZoom(Coordinate item1, double item2) : base(Tags.ShowLocationAndChangeZoom) { Item1 = item1; Item2 = item2; }
                public Coordinate Item1 { get; }
                public double Item2 { get; }
            }

            public class ShowDalleNoContent : ContentTransition
            {
                internal ShowDalleNoContent(View item) : base(Tags.ShowDalleNoContent) { Item = item; }
                public View Item { get; }
            }

            public class ShowAd : ContentTransition
            {
                internal ShowAd(string item1, CancellationTokenSource item2) : base(Tags.ShowAd) { Item1 = item1; Item2 = item2; }
                public string Item1 { get; }
                public CancellationTokenSource Item2 { get; }
            }

            public class ShowPointAd : ContentTransition
            {
                internal ShowPointAd(string item1, CancellationTokenSource item2) : base(Tags.ShowPointAd) { Item1 = item1; Item2 = item2; }
                public string Item1 { get; }
                public CancellationTokenSource Item2 { get; }
            }

            public class ShowTrackAd : ContentTransition
            {
                internal ShowTrackAd(List<Coordinate> item1) : base(Tags.ShowTrackAd) { Item1 = item1; }
                public List<Coordinate> Item1 { get; }
            }

            public class ShowPointTrackAd : ContentTransition
            {
                internal ShowPointTrackAd(Coordinate item) : base(Tags.ShowPointTrackAd) { Item = item; }
                public Coordinate Item { get; }
            }
        }
    }
}
