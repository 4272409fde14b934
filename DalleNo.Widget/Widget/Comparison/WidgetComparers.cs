/*
 * Supplies ordering and equality for widget records, plus a date filter for weather entries.
 * Temperature entries are ordered on four keys in turn, and weather entries and widget data are
 * compared field by field. Every comparer checks its keys in a fixed order and stops at the first
 * difference, so for ordering that order decides the result, and for equality it decides only how
 * much work is done. The two temperature comparers differ only in which comparer the colour steps
 * use; the integer keys are compared directly in both. None of the unit parameters is ever read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;


namespace Widget.Comparison
{
  internal static class WidgetComparers
  {
    /// <summary>
    /// Orders entries by temperatureColor, then temperatureColorRef, then temperatureValue, then temperatureCelsius, and returns the first non-zero result.
    /// Nested colours are compared with the F# generic comparer.
    /// </summary>
    internal static int CompareTemperatureEntries(DalleNo.Widget.WidgetTemperatureEntry @this, DalleNo.Widget.WidgetTemperatureEntry obj, Microsoft.FSharp.Core.Unit unitVar)
    {
            int num;

            // This comparer is handed to the colour's CompareTo, so any nested values the colour
            // compares follow F# generic ordering.
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            num = @this.temperatureColor.CompareTo(obj.temperatureColor, genericComparer);
            // Either sign returns at once and only zero falls through, so colour outranks every
            // later key.
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }

            // Re-reads the same static comparer, so the colour-ref step uses the same ordering as
            // the colour step.
            genericComparer = LanguagePrimitives.GenericComparer;
            int result;

            result = @this.temperatureColorRef.CompareTo(obj.temperatureColorRef, genericComparer);
            if (result < 0)
            {
                return result;
            }
            if (result > 0)
            {
                return result;
            }

            int num2;


            int value = @this.temperatureValue;
            int value2 = obj.temperatureValue;
            // Uses explicit comparisons rather than value - value2, which could overflow. For example,
            // int.MinValue - 1 would wrap to a positive number and give the wrong sign.
            if (value < value2)
            {
                num2 = -1;
            }
            else
            {
                num2 = ((value > value2) ? 1 : 0);
            }

            // A non-zero result on value decides the order, and celsius is used only as the final
            // tie-break.
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }

            // Worked example: two entries equal in both colours, with value 5 each and celsius 20
            // against 18, reach this point and return 1, so the first sorts after the second.
            int celsius = @this.temperatureCelsius;
            int celsius2 = obj.temperatureCelsius;
            if (celsius < celsius2)
            {
                return -1;
            }
            if (celsius > celsius2)
            {
                return 1;
            }
            return 0;
    }
    /// <summary>
    /// Same key order as CompareTemperatureEntries, but both colour steps use the caller's comp,
    /// which can change how colours order. Value and celsius ignore comp and always use plain int
    /// ordering.
    /// </summary>
    internal static int CompareTemperatureEntriesWith(IComparer comp, DalleNo.Widget.WidgetTemperatureEntry @this, DalleNo.Widget.WidgetTemperatureEntry objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
            int num;

            num = @this.temperatureColor.CompareTo(objTemp.temperatureColor, comp);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }

            int result;

            result = @this.temperatureColorRef.CompareTo(objTemp.temperatureColorRef, comp);
            if (result < 0)
            {
                return result;
            }
            if (result > 0)
            {
                return result;
            }

            int num2;


            int value = @this.temperatureValue;
            int value2 = objTemp.temperatureValue;
            // The same three-way comparison as the generic version, yielding only -1, 0 or 1.
            if (value < value2)
            {
                num2 = -1;
            }
            else
            {
                num2 = ((value > value2) ? 1 : 0);
            }

            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }

            // Celsius decides only when colour, colour ref and value all tie, and two identical
            // entries return 0.
            int celsius = @this.temperatureCelsius;
            int celsius2 = objTemp.temperatureCelsius;
            if (celsius < celsius2)
            {
                return -1;
            }
            if (celsius > celsius2)
            {
                return 1;
            }
            return 0;
    }
    /// <summary>
    /// Checks fields in a fixed order and returns false at the first mismatch. The last field, background,
    /// is compared with the caller's equality comparer.
    /// </summary>
    internal static bool WeatherEntriesEqualWith(DalleNo.Widget.WidgetWeatherEntry @this, DalleNo.Widget.WidgetWeatherEntry that, IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
    {
            // The static string.Equals compares ordinally and handles nulls: two nulls are equal,
            // and a null against a non-null string is unequal without throwing.
            if (string.Equals(@this.wind, that.wind) && string.Equals(@this.windSpeed, that.windSpeed))
            {
                if (string.Equals(@this.windSpeedUnit, that.windSpeedUnit))
                {
                    if (@this.windSpeedMetersPerSec == that.windSpeedMetersPerSec)
                    {
                        if (@this.pressure == that.pressure)
                        {

                            if (string.Equals(@this.pressureText, that.pressureText))
                            {
                                if (string.Equals(@this.expect, that.expect))
                                {

                                    if (string.Equals(@this.distance, that.distance))
                                    {
                                        if (string.Equals(@this.distanceUnit, that.distanceUnit))
                                        {

                                            // Reached only when all nine earlier fields match.
                                            // Only background honours comp, so a custom comparer
                                            // cannot loosen the string and numeric checks above.
                                            return @this.background.Equals(that.background, comp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
    }
    /// <summary>
    /// Like WeatherEntriesEqualWith, but it compares background with the colour's own Equals instead of a
    /// supplied comparer.
    /// </summary>
    internal static bool WeatherEntriesEqual(DalleNo.Widget.WidgetWeatherEntry @this, DalleNo.Widget.WidgetWeatherEntry obj, Microsoft.FSharp.Core.Unit unitVar)
    {
            if (string.Equals(@this.wind, obj.wind))
            {
                if (string.Equals(@this.windSpeed, obj.windSpeed))
                {
                    if (string.Equals(@this.windSpeedUnit, obj.windSpeedUnit))
                    {
                        if (@this.windSpeedMetersPerSec == obj.windSpeedMetersPerSec)
                        {
                            if (@this.pressure == obj.pressure)
                            {

                                if (string.Equals(@this.pressureText, obj.pressureText))
                                {
                                    if (string.Equals(@this.expect, obj.expect))
                                    {

                                        if (string.Equals(@this.distance, obj.distance))
                                        {
                                            if (string.Equals(@this.distanceUnit, obj.distanceUnit))
                                            {

                                                // Here background uses its own Equals, so anything
                                                // inside it follows default equality instead of a
                                                // supplied comparer.
                                                return @this.background.Equals(obj.background);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
    }
    /// <summary>
    /// Equality of a WidgetData against any object. A null obj or one that is not WidgetData gives
    /// false; otherwise the cases are matched first and then each case's fields are compared with
    /// comp.
    /// </summary>
    internal static bool WidgetDataEquals(DalleNo.Widget.WidgetData @this, object obj, IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
    {
            DalleNo.Widget.WidgetData widgetData = obj as DalleNo.Widget.WidgetData;



            if (widgetData != null)
            {
                // Compares whether each side is a TrackWidget as 0/1 flags, so a TrackWidget never
                // equals a non-TrackWidget; the casts of widgetData below run only after this
                // check passes.
                if ((@this is DalleNo.Widget.WidgetData.TrackWidget ? 1 : 0) == (( widgetData is DalleNo.Widget.WidgetData.TrackWidget) ? 1 : 0))
                {
                    if (@this is DalleNo.Widget.WidgetData.PointWidget)
                    {
                        DalleNo.Widget.WidgetData.PointWidget pointWidget = (DalleNo.Widget.WidgetData.PointWidget)@this;
                        DalleNo.Widget.WidgetData.PointWidget pointWidget2 = (DalleNo.Widget.WidgetData.PointWidget)widgetData;


                        bool pointsEqual = (pointWidget.item1).Equals(pointWidget2.item1, comp);

                        IEqualityComparer comparer = comp;

                        IEnumerable<DalleNo.Widget.WidgetWeatherEntry> item = pointWidget.item2;

                        IEnumerable<DalleNo.Widget.WidgetWeatherEntry> item2 = pointWidget2.item2;



                        // The && short-circuits, so the weather sequences are walked only when the
                        // points already match. The sequence comparison goes through F# generic
                        // equality using comp.
                        return pointsEqual && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IEnumerable<DalleNo.Widget.WidgetWeatherEntry>>(comparer, item, item2);
                    }
                    if ((@this is DalleNo.Widget.WidgetData.TrackWidget ? 1 : 0) != 0)
                    {
                        bool tracksEqual;
                        DalleNo.Widget.WidgetData.TrackWidget trackWidget = (DalleNo.Widget.WidgetData.TrackWidget)@this;
                        DalleNo.Widget.WidgetData.TrackWidget trackWidget2 = (DalleNo.Widget.WidgetData.TrackWidget)widgetData;
                        DalleNo.SharedKernel.RoadTrack item3 = trackWidget.item1;

                        // The track is compared first; if it differs, the && below skips the
                        // sequence and path checks.
                        tracksEqual = item3.Equals(trackWidget2.item1, comp);
                        IEqualityComparer comparer = comp;
                        IEnumerable<DalleNo.Widget.WidgetWeatherEntry> item = trackWidget.item2;
                        IEnumerable<DalleNo.Widget.WidgetWeatherEntry> item2 = trackWidget2.item2;

                        DalleNo.SharedKernel.RoadPath item4 = trackWidget.item3;
                        DalleNo.SharedKernel.RoadPath item5 = trackWidget2.item3;

                        // A TrackWidget matches only when its track, weather sequence and path all
                        // match, checked in that order and stopping at the first miss.
                        return (tracksEqual && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IEnumerable<DalleNo.Widget.WidgetWeatherEntry>>(comparer, item, item2) && item4.Equals(item5, comp));
                    }
                }
            }
            // Reached when obj is not WidgetData, when the TrackWidget flags differ, when a field
            // comparison above fails, or when this is neither case handled above.
            return false;
    }
    /// <summary>
    /// An F# function value wrapping a predicate over weather entries; it holds the reference time
    /// in current so it can be passed wherever a function from entry to bool is expected.
    /// </summary>
    internal class DateAfterPredicate : FSharpFunc<DalleNo.Widget.WidgetWeatherEntry, bool>
    {
      public DateTime current;

      internal DateAfterPredicate(DateTime current)
      {
        this.current = current;
      }

      public override bool Invoke(DalleNo.Widget.WidgetWeatherEntry x)
      {
        // The test is strictly greater, so an entry dated exactly at current is rejected. For
        // example, with current at 12:00, an entry at 12:00 fails and one at 12:01 passes.
        return LanguagePrimitives.HashCompare.GenericGreaterThanIntrinsic<DateTime>(x.date.FullDate, current);
      }
    }
  }
}
