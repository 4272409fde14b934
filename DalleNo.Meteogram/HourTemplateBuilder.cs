/*
 * Builds lists of forecast times for a meteogram as lazy sequences, unfolded from an (index, last
 * time) state. getHours feeds TemplateHourStepper, which ends after nineteen values and hands each
 * step to NextHourStep, giving hourly spacing first and then 3-, 6- and 12-hour spacing.
 * getHoursForPointMeteogram feeds PointHourStepper, which widens its spacing from 3 to 6 to 12
 * hours as time passes and stops three days after the first hour's date.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
namespace DalleNo.Meteogram
{
    public static class HourTemplateBuilder
    {
        /// <summary>
        /// Maps idx to a time: 0 to 6 count hours from firstFullHour, 7 moves to the next hour
        /// divisible by three, 8 to 12 add 3 hours, 13 to 16 add 6, and 17 and 18 add 12. The time
        /// is both yielded and carried in the next state with newIdx.
        /// </summary>
        internal static FSharpOption<Tuple<DateTime, Tuple<int, DateTime>>> NextHourStep(DateTime firstFullHour, DateTime previousDate, int idx, int newIdx, Unit unitVar)
        {
            if (idx > 18)
            {
                throw new MatchFailureException("C:\\Repositories\\dalleno\\DalleNo.Meteogram\\HourTemplateBuilder.fs", 17, 26);
            }
            // For a first hour of 11:00, idx 0 to 6 give 11:00 to 17:00. At idx 7 the hour 17
            // leaves remainder 2, so one hour is added to reach 18:00, and idx 8 then gives 21:00.
            DateTime nextHour = idx <= 6 ? firstFullHour.AddHours(idx) : idx - 7 != 0 && idx > 7 && idx <= 12 ? previousDate.AddHours(3) : idx > 12 && idx <= 16 ? previousDate.AddHours(6) : idx > 16 && idx <= 18 ? previousDate.AddHours(12) : (checked((uint)previousDate.Hour % 3u) != 2u ? (checked((uint)previousDate.Hour % 3u) != 1u ? previousDate.AddHours(3) : previousDate.AddHours(2)) : previousDate.AddHours(1));
            return FSharpOption<Tuple<DateTime, Tuple<int, DateTime>>>.Some(Tuple.Create<DateTime, Tuple<int, DateTime>>(nextHour, Tuple.Create<int, DateTime>(newIdx, nextHour)));
        }



        public static IEnumerable<DateTime> getHours(DateTime startTime)
        {
            // Always moves on to the following hour, even when startTime is already on the hour,
            // so both 10:20 and 10:00 give 11:00.
            DateTime firstFullHour = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, 0, 0).AddHours(1);
            return SeqModule.Unfold<Tuple<int, DateTime>, DateTime>(new TemplateHourStepper(firstFullHour), Tuple.Create<int, DateTime>(0, firstFullHour));
        }

        public static IEnumerable<DateTime> getHoursForPointMeteogram(DateTime startTime)
        {
            DateTime firstFullHour;
            // A start exactly on the hour is kept as the first time, so 08:00:00.000 stays 08:00
            // while 08:00:01 becomes 09:00.
            if (!(startTime.Minute != 0) && startTime.Second == 0 && startTime.Millisecond == 0)
            {
                firstFullHour = startTime;
            }
            else
            {
                firstFullHour = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, 0, 0) + new TimeSpan(1, 0, 0);
            }
            return SeqModule.Unfold<Tuple<int, DateTime>, DateTime>(new PointHourStepper(firstFullHour), Tuple.Create<int, DateTime>(0, firstFullHour));
        }

        internal class TemplateHourStepper : Microsoft.FSharp.Core.FSharpFunc<Tuple<int, DateTime>, FSharpOption<Tuple<DateTime, Tuple<int, DateTime>>>>
        {
            public DateTime firstFullHour;
            internal TemplateHourStepper(DateTime firstFullHour)
            {
                this.firstFullHour = firstFullHour;
            }
            public override FSharpOption<Tuple<DateTime, Tuple<int, DateTime>>> Invoke(Tuple<int, DateTime> tupledArg)
            {
                int idx = tupledArg.Item1;
                DateTime previousDate = tupledArg.Item2;
                int newIdx = checked(idx + 1);
                // Stopping here yields indexes 0 to 18, nineteen times in all, which is the range
                // NextHourStep handles.
                if (idx >= 19)
                {
                    return null;
                }
                else
                {
                    return HourTemplateBuilder.NextHourStep(firstFullHour, previousDate, idx, newIdx, null);
                }
            }
        }

        internal class PointHourStepper : Microsoft.FSharp.Core.FSharpFunc<Tuple<int, DateTime>, FSharpOption<Tuple<DateTime, Tuple<int, DateTime>>>>
        {
            public DateTime firstFullHour;
            internal PointHourStepper(DateTime firstFullHour)
            {
                this.firstFullHour = firstFullHour;
            }
            public override FSharpOption<Tuple<DateTime, Tuple<int, DateTime>>> Invoke(Tuple<int, DateTime> tupledArg)
            {
                int step = tupledArg.Item1;
                DateTime lastTime = tupledArg.Item2;
                DateTime nextTime = lastTime.AddHours(step);
                // The first call yields the start time unchanged and seeds a 3-hour step.
                if (step == 0)
                {
                    return FSharpOption<Tuple<DateTime, Tuple<int, DateTime>>>.Some(Tuple.Create<DateTime, Tuple<int, DateTime>>(lastTime, Tuple.Create<int, DateTime>(3, lastTime)));
                }
                // The end is midnight three days after the first hour's date, so a start at 08:00
                // yields times up to 20:00 two days later.
                if (nextTime >= firstFullHour.Date + new TimeSpan(3, 0, 0, 0))
                {
                    return null;
                }
                // step/3*24 gives 24 hours for step 3 and 48 for step 6, so the step doubles once
                // the yielded time is one day, then two days, past the first. The doubled step
                // applies from the next time on.
                if ((nextTime - firstFullHour).TotalHours >= checked(unchecked(step / 3) * 24))
                {
                    return FSharpOption<Tuple<DateTime, Tuple<int, DateTime>>>.Some(Tuple.Create<DateTime, Tuple<int, DateTime>>(nextTime, Tuple.Create<int, DateTime>(checked(step * 2), nextTime)));
                }
                return FSharpOption<Tuple<DateTime, Tuple<int, DateTime>>>.Some(Tuple.Create<DateTime, Tuple<int, DateTime>>(nextTime, Tuple.Create<int, DateTime>(step, nextTime)));
            }
        }
    }
}
