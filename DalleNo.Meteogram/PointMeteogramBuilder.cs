/*
 * Turns raw point readings (temperature in Celsius, wind in metres per second, pressure, wind
 * direction, condition code, day information and details) into display records in the caller's
 * units, keeping only readings whose timestamps lie on the meteogram hour template for a date.
 * ToMeteoData builds readings from SharedKernel.WeatherRecord values. BuildWeatherRecords filters
 * them through HourFilter and maps each match through ToWeatherRecord. Both record types carry
 * structural equality, ordering and hashing: the record methods handle nulls and usually the date,
 * then pass the rest to the static Compare*, Equal* and Hash* helpers, so each helper relies on
 * the checks its caller has already made.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace DalleNo.Meteogram
{
  using SharedKernel;

  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class PointMeteogramBuilder
  {
    /// <summary>
    /// One reading in source units, before any filtering or conversion. Equality, ordering and
    /// hashing cover all eight fields. Ordering is lexicographic: date, temperature, pressure, wind
    /// speed, wind direction, condition code, day information, details.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PointMeteoData : IEquatable<PointMeteoData>, IStructuralEquatable, IComparable<PointMeteoData>, IComparable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal DateTime Date;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double TemperatureCelsius;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double Pressure;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double WindSpeedMetersPerSecond;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string WindDirection;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string ConditionCode;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SharedKernel.DayInformation DayInfo;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SharedKernel.WeatherRecordDetails Details;
      /// <summary>
      /// Stores the arguments as given, with no validation; null strings, day information or
      /// details are accepted.
      /// </summary>
      public PointMeteoData(DateTime date, double temperatureInCelsius, double pressure, double windSpeedInMetersPerSecond, string windDirection, string conditionCode, SharedKernel.DayInformation dayInformation, SharedKernel.WeatherRecordDetails details)
      {
        this.Date = date;
        this.TemperatureCelsius = temperatureInCelsius;
        this.Pressure = pressure;
        this.WindSpeedMetersPerSecond = windSpeedInMetersPerSecond;
        this.WindDirection = windDirection;
        this.ConditionCode = conditionCode;
        this.DayInfo = dayInformation;
        this.Details = details;
      }
      /// <summary>
      /// A null argument sorts before any instance, so a non-null this against null returns 1.
      /// Example: this at 10:00 and obj at 09:00 give a positive c, and CompareMeteoDataAfterDate
      /// returns it without looking at temperature.
      /// </summary>
      public int CompareTo(PointMeteoData obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // Date is compared first; a negative result returns at once, while zero or positive
            // falls through to CompareMeteoDataAfterDate with c passed along.
            int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(LanguagePrimitives.GenericComparer, Date, obj.Date);
            if (c < 0)
            {
              return c;
            }
            // CompareMeteoDataAfterDate receives the date result c, so it decides what a positive date result means as
            // well as how ties are broken.
            return PointMeteogramBuilder.CompareMeteoDataAfterDate(this, obj, c, null);
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if (obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }
      /// <summary>
      /// A null argument casts to null and yields 1; an argument of any other type makes the cast
      /// throw InvalidCastException.
      /// </summary>
      public int CompareTo(object obj)
      {
        return CompareTo((PointMeteoData)obj);
      }
      /// <summary>
      /// Same order as CompareTo(PointMeteoData), but the supplied comparer is used for the date
      /// and for every later field that takes one.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        PointMeteoData objTemp = (PointMeteoData)obj;
        if (this != null)
        {
          if (objTemp != null)
          {
            // The date is compared through the supplied comparer instead of the generic comparer.
            int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(comp, Date, objTemp.Date);
            if (c < 0)
            {
              return c;
            }
            // A positive date result also goes through here and is returned unchanged, because the
            // helper only continues while c is zero.
            return PointMeteogramBuilder.CompareMeteoDataAfterDateWithComparer(comp, this, objTemp, c, null);
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if (objTemp != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }
      /// <summary>
      /// Delegates to HashMeteoData, which folds in the same eight fields that equality compares.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          return PointMeteogramBuilder.HashMeteoData(comp, this, null);
        }
        else
        {
          return 0;
        }
      }
      /// <summary>
      /// Uses the generic equality comparer, so a plain hash and a GetHashCode(comp) call with that
      /// comparer give the same value.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Objects that are not a PointMeteoData, including null, are unequal to an instance.
      /// EqualMeteoDataWithComparer checks the date itself, so there is no date test here.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          PointMeteoData objTemp = obj as PointMeteoData;
          if (objTemp != null)
          {
            return PointMeteogramBuilder.EqualMeteoDataWithComparer(this, objTemp, comp, null);
          }
          else
          {
            return false;
          }
        }
        else
        {
          // Only reached when this is null; two nulls count as equal.
          return obj == null;
        }
      }
      /// <summary>
      /// Unlike the comparer overload, this checks the date here. EqualMeteoData skips Date, so it
      /// must only be called once the dates are known to match.
      /// </summary>
      public bool Equals(PointMeteoData obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // The cheapest and most selective field is tested first; a date mismatch ends the test
            // before any floating-point or string work.
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<DateTime>(Date, obj.Date))
            {
              return PointMeteogramBuilder.EqualMeteoData(this, obj, null);
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return obj == null;
        }
      }
      /// <summary>
      /// A null or foreign-typed argument returns false; anything else goes to
      /// Equals(PointMeteoData).
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        PointMeteoData temp1 = obj as PointMeteoData;
        if (temp1 != null)
        {
          return Equals(temp1);
        }
        return false;
      }
    }
    /// <summary>
    /// Rest of PointMeteoData.CompareTo after the date: a later date (c &gt; 0) is returned as it
    /// is; equal dates go on to temperature, then pressure, then CompareMeteoData.
    /// </summary>
    internal static int CompareMeteoDataAfterDate(PointMeteoData self, PointMeteoData obj, int c, Unit unitVar)
    {
      // Each later field is compared only while every earlier one tied. Example: temperatures 12.5
      // and 12.5 give 0, so pressure decides; 1013 against 1009 gives 1 and CompareMeteoData is
      // never reached.
      if (c == 0) c = CompareFloats(LanguagePrimitives.GenericComparer, self.TemperatureCelsius, obj.TemperatureCelsius);
      if (c == 0) c = CompareFloats(LanguagePrimitives.GenericComparer, self.Pressure, obj.Pressure);
      // A non-zero c from date, temperature or pressure wins; only a full tie on all three goes on
      // to the remaining fields.
      return c != 0 ? c : CompareMeteoData(self, obj, null);
    }
    /// <summary>
    /// Same as CompareMeteoDataAfterDate with the supplied comparer.
    /// </summary>
    internal static int CompareMeteoDataAfterDateWithComparer(IComparer comp, PointMeteoData self, PointMeteoData obj, int c, Unit unitVar)
    {
      if (c == 0) c = CompareFloats(comp, self.TemperatureCelsius, obj.TemperatureCelsius);
      if (c == 0) c = CompareFloats(comp, self.Pressure, obj.Pressure);
      // The supplied comparer flows into every remaining step, including the DayInfo and Details
      // comparisons.
      return c != 0 ? c : CompareMeteoDataWithComparer(comp, self, obj, null);
    }
    /// <summary>
    /// Float order as in the wind-speed step of CompareMeteoData: the comparer decides only when a
    /// value is NaN.
    /// </summary>
    internal static int CompareFloats(IComparer comp, double ix, double iy)
    {
      // Example: (1.5, 2.0) gives -1 and (2.0, 2.0) gives 0 without touching the comparer. If
      // either side is NaN, all three tests fail and the comparer's generic comparison decides.
      return ix < iy ? -1 : ix > iy ? 1 : ix == iy ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, ix, iy);
    }
    /// <summary>
    /// Tail of the ordering after date, temperature and pressure have tied: wind speed, then wind
    /// direction, then condition code, then day information, then details. Every step returns its
    /// first non-zero result.
    /// </summary>
    internal static int CompareMeteoData(PointMeteoData self, PointMeteoData obj, Unit unitVar)
    {
      int c;
      IComparer comp1 = LanguagePrimitives.GenericComparer;
      {
        // Same four-way test as CompareFloats; the comparer is consulted only for NaN.
        double ix = self.WindSpeedMetersPerSecond;
        double iy = obj.WindSpeedMetersPerSecond;
        int c1;
        if (ix < iy)
        {
          c1 = -1;
        }
        else
        {
          if (ix > iy)
          {
            c1 = 1;
          }
          else
          {
            if (ix == iy)
            {
              c1 = 0;
            }
            else
            {
              c1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp1, ix, iy);
            }
          }
        }
        c = c1;
      }
      if (c < 0)
      {
        return c;
      }
      else
      {
        if (c > 0)
        {
          return c;
        }
        else
        {
          // Ordinal comparison of the character codes, with no culture or case folding; a null
          // string sorts before any non-null one.
          int c2 = string.CompareOrdinal(self.WindDirection, obj.WindDirection);
          if (c2 < 0)
          {
            return c2;
          }
          else
          {
            if (c2 > 0)
            {
              return c2;
            }
            else
            {
              // Reached only when wind speed and direction tie; ordered the same ordinal way.
              int c3 = string.CompareOrdinal(self.ConditionCode, obj.ConditionCode);
              if (c3 < 0)
              {
                return c3;
              }
              else
              {
                if (c3 > 0)
                {
                  return c3;
                }
                else
                {
                  IComparer comp4 = LanguagePrimitives.GenericComparer;
                  int c4;
                  {
                    SharedKernel.DayInformation ix1 = self.DayInfo;
                    SharedKernel.DayInformation iy1 = obj.DayInfo;
                    // DayInformation provides its own structural comparison; it is called on
                    // self's value, so this step expects DayInfo to be non-null.
                    c4 = ix1.CompareTo(iy1, comp4);
                  }
                  if (c4 < 0)
                  {
                    return c4;
                  }
                  else
                  {
                    if (c4 > 0)
                    {
                      return c4;
                    }
                    else
                    {
                      IComparer comp5 = LanguagePrimitives.GenericComparer;
                      SharedKernel.WeatherRecordDetails ix2 = self.Details;
                      SharedKernel.WeatherRecordDetails iy2 = obj.Details;
                      // Last tiebreaker; its result is returned even when it is zero, so two
                      // readings equal in all eight fields compare as 0.
                      return ix2.CompareTo(iy2, comp5);
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Same field order and shortcuts as CompareMeteoData, but the caller's comparer replaces the
    /// generic comparer for the NaN case and for DayInfo and Details.
    /// </summary>
    internal static int CompareMeteoDataWithComparer(IComparer comp, PointMeteoData self, PointMeteoData objTemp, Unit unitVar)
    {
      int c;
      {
        double ix = self.WindSpeedMetersPerSecond;
        double iy = objTemp.WindSpeedMetersPerSecond;
        int c1;
        if (ix < iy)
        {
          c1 = -1;
        }
        else
        {
          if (ix > iy)
          {
            c1 = 1;
          }
          else
          {
            if (ix == iy)
            {
              c1 = 0;
            }
            else
            {
              // Only NaN reaches this line; the caller's comparer decides how NaN orders.
              c1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, ix, iy);
            }
          }
        }
        c = c1;
      }
      if (c < 0)
      {
        return c;
      }
      else
      {
        if (c > 0)
        {
          return c;
        }
        else
        {
          int c2 = string.CompareOrdinal(self.WindDirection, objTemp.WindDirection);
          if (c2 < 0)
          {
            return c2;
          }
          else
          {
            if (c2 > 0)
            {
              return c2;
            }
            else
            {
              int c3 = string.CompareOrdinal(self.ConditionCode, objTemp.ConditionCode);
              if (c3 < 0)
              {
                return c3;
              }
              else
              {
                if (c3 > 0)
                {
                  return c3;
                }
                else
                {
                  int c4;
                  {
                    SharedKernel.DayInformation ix1 = self.DayInfo;
                    SharedKernel.DayInformation iy1 = objTemp.DayInfo;
                    c4 = ix1.CompareTo(iy1, comp);
                  }
                  if (c4 < 0)
                  {
                    return c4;
                  }
                  else
                  {
                    if (c4 > 0)
                    {
                      return c4;
                    }
                    else
                    {
                      SharedKernel.WeatherRecordDetails ix2 = self.Details;
                      SharedKernel.WeatherRecordDetails iy2 = objTemp.Details;
                      return ix2.CompareTo(iy2, comp);
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Folds fields in reverse declaration order, from Details back to Date. Each step adds the
    /// field's hash to the fixed constant plus (hash &lt;&lt; 6) + (hash &gt;&gt; 2) of the running
    /// value. Integer overflow wraps silently in this unchecked arithmetic.
    /// </summary>
    internal static int HashMeteoData(IEqualityComparer comp, PointMeteoData self, Unit unitVar)
    {
      int hash = 0;
      SharedKernel.WeatherRecordDetails details = self.Details;
      // The first step starts from hash 0, so the shift terms vanish and hash becomes the constant
      // plus the details hash. A null Details adds 0.
      hash = -1640531527 + ((details != null ? details.GetHashCode(comp) : 0) + ((hash << 6) + (hash >> 2)));
      SharedKernel.DayInformation dayInformation = self.DayInfo;
      hash = -1640531527 + ((dayInformation != null ? dayInformation.GetHashCode(comp) : 0) + ((hash << 6) + (hash >> 2)));
      string conditionCode = self.ConditionCode;
      // Strings use their own GetHashCode, not the comparer; a null string contributes 0.
      hash = -1640531527 + ((conditionCode != null ? conditionCode.GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
      string windDirection = self.WindDirection;
      hash = -1640531527 + ((windDirection != null ? windDirection.GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
      // Doubles and the date are hashed through the comparer, so the result depends on which
      // IEqualityComparer is passed in.
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.WindSpeedMetersPerSecond) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.Pressure) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.TemperatureCelsius) + ((hash << 6) + (hash >> 2)));
      // Date is mixed in last. Because >> on int is an arithmetic shift, a negative running hash
      // keeps its sign bits in the hash >> 2 term.
      return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, self.Date) + ((hash << 6) + (hash >> 2)));
    }
    /// <summary>
    /// Checks every field including Date. The doubles are compared with ==, not through comp, so a
    /// NaN in any of them makes the records unequal even to an identical copy.
    /// </summary>
    internal static bool EqualMeteoDataWithComparer(PointMeteoData self, PointMeteoData that, IEqualityComparer comp, Unit unitVar)
    {
      if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTime>(comp, self.Date, that.Date))
      {
        // Plain == on doubles: 0.0 and -0.0 count as equal, and NaN never equals anything.
        if (self.TemperatureCelsius == that.TemperatureCelsius)
        {
          if (self.Pressure == that.Pressure)
          {
            if (self.WindSpeedMetersPerSecond == that.WindSpeedMetersPerSecond)
            {
              // Strings compare exactly and case-sensitively; two nulls are equal.
              if (string.Equals(self.WindDirection, that.WindDirection))
              {
                if (string.Equals(self.ConditionCode, that.ConditionCode))
                {
                  {
                    SharedKernel.DayInformation ix = self.DayInfo;
                    SharedKernel.DayInformation iy = that.DayInfo;
                    // DayInfo and Details are compared through their own comparer-aware Equals.
                    // The call is made on self's value, so self.DayInfo must not be null.
                    if (ix.Equals(iy, comp))
                    {
                      {
                        SharedKernel.WeatherRecordDetails ix1 = self.Details;
                        SharedKernel.WeatherRecordDetails iy1 = that.Details;
                        return ix1.Equals(iy1, comp);
                      }
                    }
                    else
                    {
                      return false;
                    }
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    /// <summary>
    /// Equality without a comparer, used by Equals(PointMeteoData) after it has checked the date.
    /// Each double counts as equal when both sides are NaN or when == holds, so a reading with NaN
    /// temperature equals a copy of itself.
    /// </summary>
    internal static bool EqualMeteoData(PointMeteoData self, PointMeteoData obj, Unit unitVar)
    {
      {
        double ix = self.TemperatureCelsius;
        double iy = obj.TemperatureCelsius;
        bool t;
        // x == x is false only for NaN, so t is true exactly when both values are NaN.
        if (!(ix == ix))
        {
          t = !(iy == iy);
        }
        else
        {
          t = false;
        }
        bool t1;
        if (t)
        {
          t1 = true;
        }
        else
        {
          // Without two NaNs, ordinary == decides; a single NaN against a number gives false.
          t1 = ix == iy;
        }
        if (t1)
        {
          double ix1 = self.Pressure;
          double iy1 = obj.Pressure;
          bool t2;
          if (!(ix1 == ix1))
          {
            t2 = !(iy1 == iy1);
          }
          else
          {
            t2 = false;
          }
          bool t3;
          if (t2)
          {
            t3 = true;
          }
          else
          {
            t3 = ix1 == iy1;
          }
          if (t3)
          {
            double ix2 = self.WindSpeedMetersPerSecond;
            double iy2 = obj.WindSpeedMetersPerSecond;
            bool t4;
            if (!(ix2 == ix2))
            {
              t4 = !(iy2 == iy2);
            }
            else
            {
              t4 = false;
            }
            bool t5;
            if (t4)
            {
              t5 = true;
            }
            else
            {
              t5 = ix2 == iy2;
            }
            if (t5)
            {
              // Reached only after temperature, pressure and wind speed pass the NaN-aware test.
              if (string.Equals(self.WindDirection, obj.WindDirection))
              {
                if (string.Equals(self.ConditionCode, obj.ConditionCode))
                {
                  {
                    SharedKernel.DayInformation ix3 = self.DayInfo;
                    SharedKernel.DayInformation iy3 = obj.DayInfo;
                    // Uses the parameterless Equals of DayInformation and WeatherRecordDetails,
                    // not the comparer overloads used in EqualMeteoDataWithComparer.
                    if (ix3.Equals(iy3))
                    {
                      {
                        SharedKernel.WeatherRecordDetails ix4 = self.Details;
                        SharedKernel.WeatherRecordDetails iy4 = obj.Details;
                        return ix4.Equals(iy4);
                      }
                    }
                    else
                    {
                      return false;
                    }
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
    }
    /// <summary>
    /// Reading after conversion: temperature, pressure and wind speed are wrapped in SharedKernel
    /// value types that carry their units, and day information is reduced to a time of day.
    /// Ordering is lexicographic over the eight fields in declaration order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PointWeatherRecord : IEquatable<PointWeatherRecord>, IStructuralEquatable, IComparable<PointWeatherRecord>, IComparable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal DateTime RecordDate;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SharedKernel.Temperature TemperatureValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SharedKernel.Pressure PressureValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SharedKernel.WindSpeed WindSpeedValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string WindDirectionText;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string ConditionText;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SharedKernel.TimeOfDay TimeOfDayValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SharedKernel.WeatherRecordDetails DetailsValue;
      /// <summary>
      /// Read-only accessors over the stored fields; the CompilationMapping index gives each
      /// field's position.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public DateTime Date
      {
        get
        {
          return this.RecordDate;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public SharedKernel.Temperature Temperature
      {
        get
        {
          return this.TemperatureValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public SharedKernel.Pressure Pressure
      {
        get
        {
          return this.PressureValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public SharedKernel.WindSpeed WindSpeed
      {
        get
        {
          return this.WindSpeedValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public string WindDirection
      {
        get
        {
          return this.WindDirectionText;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public string Condition
      {
        get
        {
          return this.ConditionText;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public SharedKernel.TimeOfDay TimeOfTheDay
      {
        get
        {
          return this.TimeOfDayValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public SharedKernel.WeatherRecordDetails Details
      {
        get
        {
          return this.DetailsValue;
        }
      }
      /// <summary>
      /// Stores the arguments as given, with no validation; ToWeatherRecord is the builder that
      /// supplies converted values.
      /// </summary>
      public PointWeatherRecord(DateTime date, SharedKernel.Temperature temperature, SharedKernel.Pressure pressure, SharedKernel.WindSpeed windSpeed, string windDirection, string condition, SharedKernel.TimeOfDay timeOfTheDay, SharedKernel.WeatherRecordDetails details)
      {
        this.RecordDate = date;
        this.TemperatureValue = temperature;
        this.PressureValue = pressure;
        this.WindSpeedValue = windSpeed;
        this.WindDirectionText = windDirection;
        this.ConditionText = condition;
        this.TimeOfDayValue = timeOfTheDay;
        this.DetailsValue = details;
      }
      /// <summary>
      /// The date, temperature and pressure tie checks are done inline; CompareWeatherRecord
      /// handles the rest. A null argument sorts first, so a non-null this against null returns 1.
      /// </summary>
      public int CompareTo(PointWeatherRecord obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // Example: two records on the same hour give c = 0, so temperature is compared next
            // through the Temperature type's own CompareTo.
            int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(LanguagePrimitives.GenericComparer, RecordDate, obj.RecordDate);
            if (c < 0)
            {
              return c;
            }
            else
            {
              if (c > 0)
              {
                return c;
              }
              else
              {
                int c1;
                {
                  IComparer comp1 = LanguagePrimitives.GenericComparer;
                  SharedKernel.Temperature ix = TemperatureValue;
                  SharedKernel.Temperature iy = obj.TemperatureValue;
                  // Temperature compares itself, so how values in different units order is up to
                  // SharedKernel.Temperature.
                  c1 = ix.CompareTo(iy, comp1);
                }
                if (c1 < 0)
                {
                  return c1;
                }
                else
                {
                  if (c1 > 0)
                  {
                    return c1;
                  }
                  else
                  {
                    IComparer comp2 = LanguagePrimitives.GenericComparer;
                    int c2;
                    {
                      SharedKernel.Pressure ix1 = PressureValue;
                      SharedKernel.Pressure iy1 = obj.PressureValue;
                      c2 = ix1.CompareTo(iy1, comp2);
                    }
                    if (c2 < 0)
                    {
                      return c2;
                    }
                    else
                    {
                      if (c2 > 0)
                      {
                        return c2;
                      }
                      else
                      {
                        // Reached only after date, temperature and pressure all tie.
                        return PointMeteogramBuilder.CompareWeatherRecord(this, obj, null);
                      }
                    }
                  }
                }
              }
            }
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if (obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }
      /// <summary>
      /// A null argument casts to null and yields 1; an argument of any other type makes the cast
      /// throw InvalidCastException.
      /// </summary>
      public int CompareTo(object obj)
      {
        return CompareTo((PointWeatherRecord)obj);
      }
      /// <summary>
      /// Same sequence as CompareTo(PointWeatherRecord), with the supplied comparer threaded into
      /// the date and every value-type comparison.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        PointWeatherRecord objTemp = (PointWeatherRecord)obj;
        if (this != null)
        {
          if (objTemp != null)
          {
            int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(comp, RecordDate, objTemp.RecordDate);
            if (c < 0)
            {
              return c;
            }
            else
            {
              if (c > 0)
              {
                return c;
              }
              else
              {
                int c1;
                {
                  SharedKernel.Temperature ix = TemperatureValue;
                  SharedKernel.Temperature iy = objTemp.TemperatureValue;
                  c1 = ix.CompareTo(iy, comp);
                }
                if (c1 < 0)
                {
                  return c1;
                }
                else
                {
                  if (c1 > 0)
                  {
                    return c1;
                  }
                  else
                  {
                    int c2;
                    {
                      SharedKernel.Pressure ix1 = PressureValue;
                      SharedKernel.Pressure iy1 = objTemp.PressureValue;
                      c2 = ix1.CompareTo(iy1, comp);
                    }
                    if (c2 < 0)
                    {
                      return c2;
                    }
                    else
                    {
                      if (c2 > 0)
                      {
                        return c2;
                      }
                      else
                      {
                        // Continues with wind speed, direction, condition, time of day and
                        // details, using the same comparer.
                        return PointMeteogramBuilder.CompareWeatherRecordWithComparer(comp, this, objTemp, null);
                      }
                    }
                  }
                }
              }
            }
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if (objTemp != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }
      /// <summary>
      /// Delegates to HashWeatherRecord, which folds in the same eight fields that equality
      /// compares.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          return PointMeteogramBuilder.HashWeatherRecord(comp, this, null);
        }
        else
        {
          return 0;
        }
      }
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Objects that are not a PointWeatherRecord are unequal. The date is checked here because
      /// EqualWeatherRecordWithComparer compares every field except Date.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          PointWeatherRecord objTemp = obj as PointWeatherRecord;
          if (objTemp != null)
          {
            // This date check is the only place the comparer-aware equality path compares dates;
            // calling EqualWeatherRecordWithComparer directly would ignore them.
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTime>(comp, RecordDate, objTemp.RecordDate))
            {
              return PointMeteogramBuilder.EqualWeatherRecordWithComparer(this, objTemp, comp, null);
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return obj == null;
        }
      }
      /// <summary>
      /// Field-by-field equality with each value type's own Equals, in declaration order, stopping
      /// at the first mismatch; a null argument is unequal to an instance.
      /// </summary>
      public bool Equals(PointWeatherRecord obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<DateTime>(RecordDate, obj.RecordDate))
            {
              // The first value-type Equals call is made on this record's Temperature, so a null
              // Temperature here would fail before any comparison.
              if (TemperatureValue.Equals(obj.TemperatureValue))
              {
                if (PressureValue.Equals(obj.PressureValue))
                {
                  if (WindSpeedValue.Equals(obj.WindSpeedValue))
                  {
                    if (string.Equals(WindDirectionText, obj.WindDirectionText))
                    {
                      if (string.Equals(ConditionText, obj.ConditionText))
                      {
                        if (TimeOfDayValue.Equals(obj.TimeOfDayValue))
                        {
                          // Last field: its result is returned directly.
                          return DetailsValue.Equals(obj.DetailsValue);
                        }
                        else
                        {
                          return false;
                        }
                      }
                      else
                      {
                        return false;
                      }
                    }
                    else
                    {
                      return false;
                    }
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return obj == null;
        }
      }
      /// <summary>
      /// A null or foreign-typed argument returns false; anything else goes to
      /// Equals(PointWeatherRecord).
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        PointWeatherRecord temp1 = obj as PointWeatherRecord;
        if (temp1 != null)
        {
          return Equals(temp1);
        }
        return false;
      }
    }
    /// <summary>
    /// Tiebreak after date, temperature and pressure have tied: wind speed, wind direction,
    /// condition, time of day, then details, each returned as soon as it is non-zero.
    /// </summary>
    internal static int CompareWeatherRecord(PointWeatherRecord self, PointWeatherRecord obj, Unit unitVar)
    {
      int c;
      {
        IComparer comp1 = LanguagePrimitives.GenericComparer;
        {
          SharedKernel.WindSpeed ix = self.WindSpeedValue;
          SharedKernel.WindSpeed iy = obj.WindSpeedValue;
          // WindSpeed compares itself with the generic comparer, as temperature and pressure do in
          // CompareTo.
          c = ix.CompareTo(iy, comp1);
        }
      }
      if (c < 0)
      {
        return c;
      }
      else
      {
        if (c > 0)
        {
          return c;
        }
        else
        {
          // Ordinal comparison with no culture or case folding; a null string sorts before any
          // non-null one.
          int c1 = string.CompareOrdinal(self.WindDirectionText, obj.WindDirectionText);
          if (c1 < 0)
          {
            return c1;
          }
          else
          {
            if (c1 > 0)
            {
              return c1;
            }
            else
            {
              int c2 = string.CompareOrdinal(self.ConditionText, obj.ConditionText);
              if (c2 < 0)
              {
                return c2;
              }
              else
              {
                if (c2 > 0)
                {
                  return c2;
                }
                else
                {
                  IComparer comp4 = LanguagePrimitives.GenericComparer;
                  int c3;
                  {
                    SharedKernel.TimeOfDay ix1 = self.TimeOfDayValue;
                    SharedKernel.TimeOfDay iy1 = obj.TimeOfDayValue;
                    // Time of day is compared only when wind speed, direction and condition all
                    // tie.
                    c3 = ix1.CompareTo(iy1, comp4);
                  }
                  if (c3 < 0)
                  {
                    return c3;
                  }
                  else
                  {
                    if (c3 > 0)
                    {
                      return c3;
                    }
                    else
                    {
                      IComparer comp5 = LanguagePrimitives.GenericComparer;
                      SharedKernel.WeatherRecordDetails ix2 = self.DetailsValue;
                      SharedKernel.WeatherRecordDetails iy2 = obj.DetailsValue;
                      // Final tiebreaker; a zero here means the records tie on all eight fields.
                      return ix2.CompareTo(iy2, comp5);
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Same order as CompareWeatherRecord with the caller's comparer passed into every value-type
    /// comparison.
    /// </summary>
    internal static int CompareWeatherRecordWithComparer(IComparer comp, PointWeatherRecord self, PointWeatherRecord objTemp, Unit unitVar)
    {
      int c;
      {
        SharedKernel.WindSpeed ix = self.WindSpeedValue;
        SharedKernel.WindSpeed iy = objTemp.WindSpeedValue;
        c = ix.CompareTo(iy, comp);
      }
      if (c < 0)
      {
        return c;
      }
      else
      {
        if (c > 0)
        {
          return c;
        }
        else
        {
          int c1 = string.CompareOrdinal(self.WindDirectionText, objTemp.WindDirectionText);
          if (c1 < 0)
          {
            return c1;
          }
          else
          {
            if (c1 > 0)
            {
              return c1;
            }
            else
            {
              int c2 = string.CompareOrdinal(self.ConditionText, objTemp.ConditionText);
              if (c2 < 0)
              {
                return c2;
              }
              else
              {
                if (c2 > 0)
                {
                  return c2;
                }
                else
                {
                  int c3;
                  {
                    SharedKernel.TimeOfDay ix1 = self.TimeOfDayValue;
                    SharedKernel.TimeOfDay iy1 = objTemp.TimeOfDayValue;
                    c3 = ix1.CompareTo(iy1, comp);
                  }
                  if (c3 < 0)
                  {
                    return c3;
                  }
                  else
                  {
                    if (c3 > 0)
                    {
                      return c3;
                    }
                    else
                    {
                      SharedKernel.WeatherRecordDetails ix2 = self.DetailsValue;
                      SharedKernel.WeatherRecordDetails iy2 = objTemp.DetailsValue;
                      return ix2.CompareTo(iy2, comp);
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Same fold as HashMeteoData: reverse declaration order, the fixed constant added at each
    /// step, and the running hash mixed with (hash &lt;&lt; 6) + (hash &gt;&gt; 2), wrapping on
    /// overflow.
    /// </summary>
    internal static int HashWeatherRecord(IEqualityComparer comp, PointWeatherRecord self, Unit unitVar)
    {
      int hash = 0;
      SharedKernel.WeatherRecordDetails details = self.DetailsValue;
      // From a starting hash of 0, the first step gives the constant plus the details hash, or
      // just the constant when Details is null.
      hash = -1640531527 + ((details != null ? details.GetHashCode(comp) : 0) + ((hash << 6) + (hash >> 2)));
      SharedKernel.TimeOfDay timeOfTheDay = self.TimeOfDayValue;
      hash = -1640531527 + ((timeOfTheDay != null ? timeOfTheDay.GetHashCode(comp) : 0) + ((hash << 6) + (hash >> 2)));
      string condition = self.ConditionText;
      // Strings use their own GetHashCode rather than the comparer; a null string contributes 0.
      hash = -1640531527 + ((condition != null ? condition.GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
      string windDirection = self.WindDirectionText;
      hash = -1640531527 + ((windDirection != null ? windDirection.GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
      // The value types are null-checked before hashing, so a record built with a null
      // temperature, pressure or wind speed still hashes, with that field contributing 0.
      hash = -1640531527 + ((self.WindSpeedValue != null ? self.WindSpeedValue.GetHashCode(comp) : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((self.PressureValue != null ? self.PressureValue.GetHashCode(comp) : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((self.TemperatureValue != null ? self.TemperatureValue.GetHashCode(comp) : 0) + ((hash << 6) + (hash >> 2)));
      // Date is mixed in last through the comparer's generic hash.
      return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, self.RecordDate) + ((hash << 6) + (hash >> 2)));
    }
    /// <summary>
    /// Compares every field except Date through comp, stopping at the first mismatch.
    /// Equals(object, IEqualityComparer) checks the date before calling this.
    /// </summary>
    internal static bool EqualWeatherRecordWithComparer(PointWeatherRecord self, PointWeatherRecord that, IEqualityComparer comp, Unit unitVar)
    {
      {
        SharedKernel.Temperature ix = self.TemperatureValue;
        SharedKernel.Temperature iy = that.TemperatureValue;
        // Each value type's comparer-aware Equals is called on self's value, so self's fields must
        // be non-null here.
        if (ix.Equals(iy, comp))
        {
          {
            SharedKernel.Pressure ix1 = self.PressureValue;
            SharedKernel.Pressure iy1 = that.PressureValue;
            if (ix1.Equals(iy1, comp))
            {
              {
                SharedKernel.WindSpeed ix2 = self.WindSpeedValue;
                SharedKernel.WindSpeed iy2 = that.WindSpeedValue;
                if (ix2.Equals(iy2, comp))
                {
                  if (string.Equals(self.WindDirectionText, that.WindDirectionText))
                  {
                    if (string.Equals(self.ConditionText, that.ConditionText))
                    {
                      {
                        SharedKernel.TimeOfDay ix3 = self.TimeOfDayValue;
                        SharedKernel.TimeOfDay iy3 = that.TimeOfDayValue;
                        if (ix3.Equals(iy3, comp))
                        {
                          {
                            SharedKernel.WeatherRecordDetails ix4 = self.DetailsValue;
                            SharedKernel.WeatherRecordDetails iy4 = that.DetailsValue;
                            return ix4.Equals(iy4, comp);
                          }
                        }
                        else
                        {
                          return false;
                        }
                      }
                    }
                    else
                    {
                      return false;
                    }
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
            }
            else
            {
              return false;
            }
          }
        }
        else
        {
          return false;
        }
      }
    }
    /// <summary>
    /// Builds display records for one date. It takes the template hours for that date, keeps each
    /// reading whose Date equals one of them exactly, and converts the kept readings in their
    /// original order. Empty input, or no reading on a template hour, yields an empty array. Two
    /// readings with the same hour are both kept.
    /// </summary>
    internal static PointWeatherRecord[] BuildWeatherRecords(SharedKernel.TemperatureUnit tempUnit, SharedKernel.WindSpeedUnit windSpeedUnit, DateTime date, PointMeteoData[] meteoDataArray)
    {
      // The hour template depends only on date; every reading is tested against this same
      // sequence.
      IEnumerable<DateTime> hours = HourTemplateBuilder.getHoursForPointMeteogram(date);
      // Array filtering keeps the input order in a new array. HourFilter scans hours once for
      // every reading, so the cost grows with readings times template hours.
      PointMeteoData[] matched = ArrayModule.Filter<PointMeteoData>(new HourFilter(hours), meteoDataArray);
      // Guard on the filter result before it is mapped.
      if (matched == null)
      {
        throw new ArgumentNullException("array");
      }
      // Output has exactly one record per matched reading, at the same index.
      PointWeatherRecord[] records = new PointWeatherRecord[matched.Length];
      for (int i = 0; i < matched.Length; i++)
      {
        // Unit conversion for temperature and wind speed happens per reading in ToWeatherRecord; pressure,
        // direction, condition and details are carried across unchanged.
        records[i] = ToWeatherRecord(tempUnit, windSpeedUnit, matched[i]);
      }
      return records;
    }
    /// <summary>
    /// Converts one reading: temperature from Celsius and wind from m/s into the requested units
    /// (rounded to 2 decimals, as readers truncate to whole numbers and 24 km/h must not come back
    /// as 23.99...), and the day information plus the date into day or night.
    /// </summary>
    internal static PointWeatherRecord ToWeatherRecord(SharedKernel.TemperatureUnit tempUnit, SharedKernel.WindSpeedUnit windSpeedUnit, PointMeteoData x)
    {
      // Builds a Celsius temperature, reads it in tempUnit, then rounds. Math.Round(x, 2) rounds a
      // midpoint to the even digit, so 0.125 gives 0.12, not 0.13.
      double temperature = Math.Round(SharedKernel.Temperature.NewTemperature(x.TemperatureCelsius, SharedKernel.TemperatureUnit.Celsius).GetValueIn(tempUnit), 2);
      // Same pattern for wind: starts from metres per second, converts to windSpeedUnit, rounds to
      // two decimals.
      double windSpeed = Math.Round(SharedKernel.WindSpeed.NewWindSpeed(x.WindSpeedMetersPerSecond, SharedKernel.WindSpeedUnit.MeterPerSecond).GetValueIn(windSpeedUnit), 2);
      // The rounded numbers are wrapped again with their target units. Pressure, direction,
      // condition and details pass through unchanged; the time of day is worked out from DayInfo
      // at the reading's own Date.
      return new PointWeatherRecord(x.Date, SharedKernel.Temperature.NewTemperature(temperature, tempUnit), SharedKernel.Pressure.NewPressure(x.Pressure), SharedKernel.WindSpeed.NewWindSpeed(windSpeed, windSpeedUnit), x.WindDirection, x.ConditionCode, x.DayInfo.TimeOfDayAt(x.Date), x.Details);
    }
    /// <summary>
    /// A forecast of the weather API as a reading at the given date (Celsius, m/s, code as text).
    /// </summary>
    internal static PointMeteoData ToMeteoData(DateTime date, SharedKernel.WeatherRecord r)
    {
      // Reverse direction of ToWeatherRecord: values are normalised to Celsius and metres per
      // second, and the raw pressure number is unwrapped with Item. The reading's date is the date
      // parameter, so the caller decides the timestamp that BuildWeatherRecords later matches
      // against the hour template.
      return new PointMeteoData(date, r.Temp.GetValueIn(SharedKernel.TemperatureUnit.Celsius), r.Pressure.Item, r.WindSpeed.GetValueIn(SharedKernel.WindSpeedUnit.MeterPerSecond), r.WindDir, r.WeatherCode.ToString(), r.DayNightInfo, r.Details);
    }
    internal partial class HourFilter : FSharpFunc<PointMeteoData, bool>
    {
      /// <summary>
      /// Template hours; HourFilter only reads them and never changes this field.
      /// </summary>
      public IEnumerable<DateTime> hours;
      /// <summary>
      /// Captures the template so one instance can be passed to ArrayModule.Filter as the
      /// predicate.
      /// </summary>
      internal HourFilter(IEnumerable<DateTime> hours)
      {
        this.hours = hours;
      }
      /// <summary>
      /// True exactly when the reading's timestamp is among the template hours; matching is by
      /// DateTime equality, so a reading off the hour is dropped.
      /// </summary>
      public override bool Invoke(PointMeteoData x)
      {
        return SeqModule.Contains<DateTime>(x.Date, hours);
      }
    }
  }
}
