/*
 * Holds one immutable row of point-weather display data: a date entry, a temperature entry, an
 * expectation text, a background color, a pressure text, weather and wind image strings, and the
 * underlying weather record. The constructor fills eight readonly fields, and the getters return
 * them unchanged. Structural hashing and the equality overloads walk those same eight values.
 * GetHashCode() passes F#'s generic equality comparer to the comparer-taking overload, and
 * Equals(Object) narrows its argument to the typed Equals.
 */
namespace DalleNo.Meteogram.UI
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using Microsoft.FSharp.Core;
    using DalleNo.SharedKernel; 

    /// <summary>
    /// Marked as an F# record type, so equality is by value: the equality and hash members below
    /// compare fields, not references.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PointWeatherEntryForUI : IEquatable<PointWeatherEntryForUI>, IStructuralEquatable
    {
        /// <summary>
        /// The backing fields are readonly and hidden from the debugger view, and the getters have
        /// no setters. An instance therefore never changes after construction, and its hash stays
        /// stable while it sits in a dictionary or set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly DateEntry date;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly TemperatureEntryForUI temperature;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string expect;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly DalleNo.SharedKernel.Color background;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string pressureText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string weatherImage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string windImage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly PointMeteogramBuilder.PointWeatherRecord record;
        /// <summary>
        /// The Field index, 0 to 7 across the eight properties, gives each value's position in the
        /// record. It matches the constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public DateEntry Date
        {
            get
            {
                return this.date;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public TemperatureEntryForUI Temperature
        {
            get
            {
                return this.temperature;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Expect
        {
            get
            {
                return this.expect;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public DalleNo.SharedKernel.Color Background
        {
            get
            {
                return this.background;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string PressureText
        {
            get
            {
                return this.pressureText;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string WeatherImage
        {
            get
            {
                return this.weatherImage;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string WindImage
        {
            get
            {
                return this.windImage;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public PointMeteogramBuilder.PointWeatherRecord Record
        {
            get
            {
                return this.record;
            }
        }

        /// <summary>
        /// Stores the eight arguments as given, with no validation. Null strings are accepted; the
        /// hash counts them as 0, and equality treats two nulls as equal.
        /// </summary>
        public PointWeatherEntryForUI(DateEntry date, TemperatureEntryForUI temperature, string expect, DalleNo.SharedKernel.Color background, string pressureText, string weatherImage, string windImage, PointMeteogramBuilder.PointWeatherRecord record)
        {
            this.date = date;
            this.temperature = temperature;
            this.expect = expect;
            this.background = background;
            this.pressureText = pressureText;
            this.weatherImage = weatherImage;
            this.windImage = windImage;
            this.record = record;
        }

        /// <summary>
        /// Folds each field's hash into an accumulator k, starting from 0. Each step is k =
        /// constant + (fieldHash + (k &lt;&lt; 6) + (k &gt;&gt; 2)). Fields are folded in reverse
        /// declaration order, from Record back to Date, so the order of the steps matters.
        /// </summary>
        public Int32 GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                Int32 k = 0;
                // Worked step: with k = 0 and a Record hash of 5, both shifts give 0, so k becomes
                // -1640531527 + 5 = -1640531522. Later steps shift that negative value, and the
                // right shift keeps the sign. Under C#'s default unchecked arithmetic, the
                // additions wrap on overflow instead of throwing.
                k = (-1640531527 + (this.Record.GetHashCode(comp) + ((k << 6) + (k >> 2))));
                String WindImage = this.WindImage;
                Int32 num;
                // A null string contributes 0, so a null and a string whose own hash is 0 mix in
                // the same way.
                if (WindImage != null)
                {
                    num = WindImage.GetHashCode();
                }
                else
                {
                    num = 0;
                }
                k = (-1640531527 + (num + ((k << 6) + (k >> 2))));
                String WeatherImage = this.WeatherImage;
                Int32 num2;
                if (WeatherImage != null)
                {
                    num2 = WeatherImage.GetHashCode();
                }
                else
                {
                    num2 = 0;
                }
                k = (-1640531527 + (num2 + ((k << 6) + (k >> 2))));
                String PressureText = this.PressureText;
                Int32 num3;
                if (PressureText != null)
                {
                    num3 = PressureText.GetHashCode();
                }
                else
                {
                    num3 = 0;
                }
                k = (-1640531527 + (num3 + ((k << 6) + (k >> 2))));
                DalleNo.SharedKernel.Color Background = this.Background;
                // Background, Temperature, Date and Record are hashed through comp, so their
                // nested fields follow the supplied comparer. The three strings use their own
                // GetHashCode, which comp does not affect.
                k = (-1640531527 + (Background.GetHashCode(comp) + ((k << 6) + (k >> 2))));
                String Expect = this.Expect;
                Int32 num4;
                if (Expect != null)
                {
                    num4 = Expect.GetHashCode();
                }
                else
                {
                    num4 = 0;
                }
                k = (-1640531527 + (num4 + ((k << 6) + (k >> 2))));
                k = (-1640531527 + (this.Temperature.GetHashCode(comp) + ((k << 6) + (k >> 2))));
                k = (-1640531527 + (this.Date.GetHashCode(comp) + ((k << 6) + (k >> 2))));
                // The returned value is the accumulator after all eight fields have been mixed in.
                return k;
            }
            return 0;
        }

        /// <summary>
        /// Uses F#'s GenericEqualityComparer, so nested records are hashed structurally rather than
        /// by reference.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares fields in declaration order and stops at the first mismatch. Date, Temperature,
        /// Background and Record are compared through comp, while the three strings use ordinal
        /// comparison.
        /// </summary>
        public Boolean Equals(Object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                // An argument of another type, or null, fails this cast and yields false.
                PointWeatherEntryForUI that = obj as PointWeatherEntryForUI;
                if (that != null)
                {
                    DateEntry Date = this.Date;
                    DateEntry Date2 = that.Date;
                    if (Date.Equals(Date2, comp))
                    {
                        TemperatureEntryForUI Temperature = this.Temperature;
                        TemperatureEntryForUI Temperature2 = that.Temperature;
                        if (Temperature.Equals(Temperature2, comp))
                        {
                            String Expect = this.Expect;
                            String Expect2 = that.Expect;
                            // The static String.Equals compares ordinally and handles nulls: two
                            // nulls are equal, and a null never equals a non-null.
                            if (String.Equals(Expect, Expect2))
                            {
                                DalleNo.SharedKernel.Color Background = this.Background;
                                DalleNo.SharedKernel.Color Background2 = that.Background;
                                if (Background.Equals(Background2, comp))
                                {
                                    String PressureText = this.PressureText;
                                    String PressureText2 = that.PressureText;
                                    if (String.Equals(PressureText, PressureText2))
                                    {
                                        String WeatherImage = this.WeatherImage;
                                        String WeatherImage2 = that.WeatherImage;
                                        if (String.Equals(WeatherImage, WeatherImage2))
                                        {
                                            String WindImage = this.WindImage;
                                            String WindImage2 = that.WindImage;
                                            if (String.Equals(WindImage, WindImage2))
                                            {
                                                PointMeteogramBuilder.PointWeatherRecord Record = this.Record;
                                                PointMeteogramBuilder.PointWeatherRecord Record2 = that.Record;
                                                // Record is compared last, so this comparison runs
                                                // only when all seven earlier fields already match.
                                                return Record.Equals(Record2, comp);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Typed equality follows the same field order and short-circuits at the first mismatch.
        /// Here the nested Date, Temperature, Background and Record use their own Equals without a
        /// comparer, so comparer-specific rules do not apply.
        /// </summary>
        public Boolean Equals(PointWeatherEntryForUI obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.Date.Equals(obj.Date))
                    {
                        if (this.Temperature.Equals(obj.Temperature))
                        {
                            if (String.Equals(this.Expect, obj.Expect))
                            {
                                if (this.Background.Equals(obj.Background))
                                {
                                    if (String.Equals(this.PressureText, obj.PressureText))
                                    {
                                        if (String.Equals(this.WeatherImage, obj.WeatherImage))
                                        {
                                            if (String.Equals(this.WindImage, obj.WindImage))
                                            {
                                                // Reached only when Date, Temperature, Expect,
                                                // Background, PressureText, WeatherImage and
                                                // WindImage all match.
                                                return this.Record.Equals(obj.Record);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// A null argument, or one of another type, gives false without reaching the typed
        /// overload. Otherwise the full field-by-field comparison decides.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            PointWeatherEntryForUI that = obj as PointWeatherEntryForUI;
            return (that != null) && this.Equals(that);
        }
    }

}
