/*
 * Defines small immutable value types: a temperature unit with three cases, a day/night flag with
 * two cases, and a speed that pairs a double magnitude with a SpeedUnit. The two enumeration-like
 * types each hold one integer tag and hand out one cached instance per case through static
 * properties, so their equality, ordering and hashing all reduce to comparing tags.
 * TemperatureUnit also converts to and from text: ToString yields a short symbol, and From parses
 * several label spellings back into a case, throwing on anything else. Speed orders and compares
 * by magnitude first and then by unit, and hands unit comparison, equality and hashing to
 * SpeedUnit.
 */
using System;
using System.Collections.Generic;

namespace DalleNo.SharedKernel
{
    /// <summary>
    /// Closed set of three temperature units, marked as a union type through the F# core
    /// CompilationMappingAttribute; the constructor is internal, so code outside this assembly gets
    /// cases through the static properties.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class TemperatureUnit : global::System.IEquatable<TemperatureUnit>, global::System.Collections.IStructuralEquatable, global::System.IComparable<TemperatureUnit>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Case tag: 0 is Celsius, 1 is Fahrenheit and 2 is Kelvin. Ordering, equality, hashing and
        /// ToString all read this value, so renumbering changes sort order and hash codes.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// One cached instance per case is built when the type initializes, and the Celsius,
        /// Fahrenheit and Kelvin properties return these, so repeated requests return the same
        /// reference.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static TemperatureUnit _unique_Celsius = new TemperatureUnit(0);

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static TemperatureUnit _unique_Fahrenheit = new TemperatureUnit(1);

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static TemperatureUnit _unique_Kelvin = new TemperatureUnit(2);

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal TemperatureUnit(int _tag)
        {
            this._tag = _tag;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::DalleNo.SharedKernel.TemperatureUnit Celsius
        {
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            get
            {
                return global::DalleNo.SharedKernel.TemperatureUnit._unique_Celsius;
            }
        }

        /// <summary>
        /// Tests the tag rather than reference identity, so it agrees with Equals even for an
        /// instance that is not the cached one.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsCelsius
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this._tag == 0;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::DalleNo.SharedKernel.TemperatureUnit Fahrenheit
        {
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            get
            {
                return global::DalleNo.SharedKernel.TemperatureUnit._unique_Fahrenheit;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsFahrenheit
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this._tag == 1;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::DalleNo.SharedKernel.TemperatureUnit Kelvin
        {
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
            get
            {
                return global::DalleNo.SharedKernel.TemperatureUnit._unique_Kelvin;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsKelvin
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this._tag == 2;
            }
        }

        /// <summary>
        /// Raw case number that GetHashCode and ToString switch on.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this._tag;
            }
        }

        /// <summary>
        /// Backs the DebuggerDisplay attribute on the class by formatting the instance with the F#
        /// printf pattern %+0.8A through PrintFormatToString; the result is used only for the
        /// debugger view.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialNameAttribute]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal object __DebugDisplay()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::DalleNo.SharedKernel.TemperatureUnit, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::DalleNo.SharedKernel.TemperatureUnit, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Orders by tag, so Celsius sorts before Fahrenheit and Fahrenheit sorts before Kelvin.
        /// For non-null inputs the result is the tag difference and not just -1, 0 or 1: Celsius
        /// against Kelvin gives 0 - 2 = -2, so callers should test only the sign.
        /// </summary>
        public int CompareTo(global::DalleNo.SharedKernel.TemperatureUnit obj)
        {
            // A null on either side sorts first, and two nulls compare equal.
            if ((object)this == null)
            {
                if ((object)obj == null) return 0;
                return -1;
            }
            if ((object)obj == null)
            {
                return 1;
            }
            if (this._tag == obj._tag)
            {
                return 0;
            }
            return this._tag - obj._tag;
        }

        /// <summary>
        /// Casts the argument, so an object of another type throws InvalidCastException; null casts
        /// to null and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::DalleNo.SharedKernel.TemperatureUnit)obj);
        }

        /// <summary>
        /// IStructuralComparable form with the same tag logic as the typed CompareTo; the comparer
        /// is never used because tags are plain ints.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::DalleNo.SharedKernel.TemperatureUnit other = (global::DalleNo.SharedKernel.TemperatureUnit)obj;
            if ((object)this == null)
            {
                if ((object)other == null) return 0;
                return -1;
            }
            if ((object)other == null)
            {
                return 1;
            }
            if (this._tag == other._tag)
            {
                return 0;
            }
            return this._tag - other._tag;
        }

        /// <summary>
        /// The hash equals the tag, 0, 1 or 2, so distinct cases never collide; any other tag falls
        /// through to 0, the same value as Celsius. The comparer argument is unused.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null) return 0;
            int tag = this.Tag;
            switch (tag)
            {
                case 0:
                    {
                        return 0;
                    }
                case 1:
                    {
                        return 1;
                    }
                case 2:
                    {
                        return 2;
                    }
            }
            return 0;
        }

        /// <summary>
        /// Goes through the structural overload with F#'s GenericEqualityComparer, so the plain
        /// hash and the structural hash agree, and equal values, which share a tag, share a hash.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// True only when obj is a TemperatureUnit with the same tag; a null or differently typed
        /// obj gives false, and the comparer is never consulted.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            global::DalleNo.SharedKernel.TemperatureUnit objA = obj as global::DalleNo.SharedKernel.TemperatureUnit;
            if ((object)objA != null)
            {
                return this._tag == objA._tag;
            }
            return false;
        }

        /// <summary>
        /// Yields the display symbol. From accepts all three strings, so From(u.ToString()) returns
        /// the same case. A tag outside 0 to 2 prints as °C.
        /// </summary>
        public override string ToString()
        {
            int tag = this.Tag;
            switch (tag)
            {
                case 0:
                    {
                        return "°C";
                    }
                case 1:
                    {
                        return "°F";
                    }
                case 2:
                    {
                        return "K";
                    }
            }
            return "°C";
        }

        /// <summary>
        /// Compares tags rather than references, so two instances of the same case are equal even
        /// if one was built with the internal constructor.
        /// </summary>
        public bool Equals(global::DalleNo.SharedKernel.TemperatureUnit obj)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            if ((object)obj == null)
            {
                return false;
            }
            return this._tag == obj._tag;
        }

        /// <summary>
        /// The as cast turns null or a non-TemperatureUnit argument into false before the typed
        /// Equals runs.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::DalleNo.SharedKernel.TemperatureUnit objA = obj as global::DalleNo.SharedKernel.TemperatureUnit;
            if ((object)objA == null)
            {
                return false;
            }
            return this.Equals(objA);
        }

        /// <summary>
        /// Parses a label into a case after upper-casing it with the invariant culture, so matching
        /// ignores letter case: "kelvin (k)" and "K" both give Kelvin, and "°f" gives Fahrenheit.
        /// Apart from case, matching is exact, so extra spaces or a missing parenthesised letter
        /// make it fail. A null str throws NullReferenceException from ToUpperInvariant.
        /// </summary>
        public static global::DalleNo.SharedKernel.TemperatureUnit From(string str)
        {
            // Because the input is upper-cased first, every literal below is in capitals; a new
            // label written with lower-case letters would never match.
            string label = str.ToUpperInvariant();
            if (string.Equals(label, "°C"))
            {
                return global::DalleNo.SharedKernel.TemperatureUnit.Celsius;
            }
            if (string.Equals(label, "CELSIUS (C)"))
                return global::DalleNo.SharedKernel.TemperatureUnit.Celsius;
            if (string.Equals(label, "CELSJUSZ (C)"))
                return global::DalleNo.SharedKernel.TemperatureUnit.Celsius;
            if (string.Equals(label, "GRAD CELSIUS (C)"))
                return global::DalleNo.SharedKernel.TemperatureUnit.Celsius;
            if (string.Equals(label, "°F"))
            {
                return global::DalleNo.SharedKernel.TemperatureUnit.Fahrenheit;
            }
            if (string.Equals(label, "FAHRENHEIT (F)"))
                return global::DalleNo.SharedKernel.TemperatureUnit.Fahrenheit;
            if (string.Equals(label, "K"))
            {
                return global::DalleNo.SharedKernel.TemperatureUnit.Kelvin;
            }
            if (string.Equals(label, "KELVIN (K)"))
                return global::DalleNo.SharedKernel.TemperatureUnit.Kelvin;
            // Reached when no label matches. It throws the F# MatchFailureException instead of
            // returning a default, so callers that may pass other text need to catch it or check
            // the label first.
            throw new global::Microsoft.FSharp.Core.MatchFailureException(@"C:\Repositories\dalleno\DalleNo.SharedKernel\SharedKernel.fs", 73, 14);
        }
    }

    /// <summary>
    /// Two-case day/night flag built the same way as TemperatureUnit: one int tag, a cached
    /// instance per case, and tag-based comparison, equality and hashing. It has neither a ToString
    /// override nor a parser.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class TimeOfDay : global::System.IEquatable<global::DalleNo.SharedKernel.TimeOfDay>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::DalleNo.SharedKernel.TimeOfDay>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Tag 0 is Day and tag 1 is Night, so Day sorts before Night.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// The Day and Night properties return these cached instances, so each request for a case
        /// returns the same reference.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static global::DalleNo.SharedKernel.TimeOfDay _unique_Day = new global::DalleNo.SharedKernel.TimeOfDay(0);

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static global::DalleNo.SharedKernel.TimeOfDay _unique_Night = new global::DalleNo.SharedKernel.TimeOfDay(1);

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal TimeOfDay(int _tag)
        {
            this._tag = _tag;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::DalleNo.SharedKernel.TimeOfDay Day
        {
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            get
            {
                return global::DalleNo.SharedKernel.TimeOfDay._unique_Day;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsDay
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this._tag == 0;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::DalleNo.SharedKernel.TimeOfDay Night
        {
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            get
            {
                return global::DalleNo.SharedKernel.TimeOfDay._unique_Night;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsNight
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this._tag == 1;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this._tag;
            }
        }

        /// <summary>
        /// Supplies the debugger display text through the same %+0.8A printf formatting as
        /// TemperatureUnit.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialNameAttribute]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal object __DebugDisplay()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::DalleNo.SharedKernel.TimeOfDay, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::DalleNo.SharedKernel.TimeOfDay, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Compares by tag difference: Day.CompareTo(Night) is 0 - 1 = -1, the reverse is 1, and a
        /// null on either side sorts first.
        /// </summary>
        public int CompareTo(global::DalleNo.SharedKernel.TimeOfDay obj)
        {
            if ((object)this == null)
            {
                if ((object)obj == null) return 0;
                return -1;
            }
            if ((object)obj == null)
            {
                return 1;
            }
            if (this._tag == obj._tag)
            {
                return 0;
            }
            return this._tag - obj._tag;
        }

        public int CompareTo(object obj)
        {
            // Casts like the TemperatureUnit overload: a wrong type throws InvalidCastException
            // and null yields 1.
            return this.CompareTo((global::DalleNo.SharedKernel.TimeOfDay)obj);
        }

        /// <summary>
        /// Structural form of the same tag comparison; the comparer is ignored.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::DalleNo.SharedKernel.TimeOfDay other = (global::DalleNo.SharedKernel.TimeOfDay)obj;
            if ((object)this == null)
            {
                if ((object)other == null) return 0;
                return -1;
            }
            if ((object)other == null)
            {
                return 1;
            }
            if (this._tag == other._tag)
            {
                return 0;
            }
            return this._tag - other._tag;
        }

        /// <summary>
        /// Hashes Day to 0 and every other tag to 1, so an out-of-range tag hashes like Night.
        /// Equal values still share a tag, and therefore a hash.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null) return 0;
            int tag = this.Tag;
            if (tag == 0)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Uses GenericEqualityComparer so the plain and structural hashes match.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// True only for a TimeOfDay with the same tag; the comparer is unused.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            global::DalleNo.SharedKernel.TimeOfDay objA = obj as global::DalleNo.SharedKernel.TimeOfDay;
            if ((object)objA != null)
            {
                return this._tag == objA._tag;
            }
            return false;
        }

        /// <summary>
        /// Tag comparison, independent of which instance was handed out.
        /// </summary>
        public bool Equals(global::DalleNo.SharedKernel.TimeOfDay obj)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            if ((object)obj == null)
            {
                return false;
            }
            return this._tag == obj._tag;
        }

        /// <summary>
        /// A null or non-TimeOfDay argument returns false through the as cast.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::DalleNo.SharedKernel.TimeOfDay objA = obj as global::DalleNo.SharedKernel.TimeOfDay;
            if ((object)objA == null)
            {
                return false;
            }
            return this.Equals(objA);
        }
    }

    /// <summary>
    /// Magnitude paired with a SpeedUnit, modelled as a single-case union whose two fields are set
    /// once at construction and never change. No unit conversion happens here, so speeds in
    /// different units are neither equal nor ordered by physical speed.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class Speed : global::System.IEquatable<global::DalleNo.SharedKernel.Speed>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::DalleNo.SharedKernel.Speed>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Magnitude. It is not validated, so negative, infinite and NaN values are stored as
        /// given.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly double item1;

        /// <summary>
        /// Unit of the magnitude. Comparison, equality and hashing call methods on it, so a null
        /// here makes those members throw NullReferenceException.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::DalleNo.SharedKernel.SpeedUnit item2;

        /// <summary>
        /// Public factory and the only public way to build a Speed, since the constructor is
        /// internal; it passes both values straight through.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        public static global::DalleNo.SharedKernel.Speed NewSpeed(double item1, global::DalleNo.SharedKernel.SpeedUnit item2)
        {
            return new global::DalleNo.SharedKernel.Speed(item1, item2);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Speed(double item1, global::DalleNo.SharedKernel.SpeedUnit item2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public double Item1
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.item1;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::DalleNo.SharedKernel.SpeedUnit Item2
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.item2;
            }
        }

        /// <summary>
        /// Always 0 because Speed has a single case.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Supplies the debugger display text for the magnitude and unit through the F# %+0.8A
        /// printf formatting.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialNameAttribute]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal object __DebugDisplay()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::DalleNo.SharedKernel.Speed, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::DalleNo.SharedKernel.Speed, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Orders by magnitude and then by unit. 5.0 against 7.0 returns -1 without looking at the
        /// units, while 5.0 against 5.0 returns the SpeedUnit comparison. Units matter only on
        /// ties, so 10 in any unit sorts before 20 in any other.
        /// </summary>
        public int CompareTo(global::DalleNo.SharedKernel.Speed obj)
        {
            if ((object)this == null)
            {
                if ((object)obj == null) return 0;
                return -1;
            }
            if ((object)obj == null)
            {
                return 1;
            }
            // GenericComparer is used both for the NaN fallback and for the unit comparison, so
            // this method behaves like the structural overload called with that comparer.
            global::System.Collections.IComparer comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            double thisValue = this.item1;
            double otherValue = obj.item1;
            int valueComparison;
            if (thisValue < otherValue)
            {
                valueComparison = -1;
            }
            else
            {
                if (thisValue > otherValue)
                {
                    valueComparison = 1;
                }
                else
                {
                    // Reached only when neither < nor > holds. If the values still differ, at
                    // least one of them is NaN, and the decision goes to
                    // GenericComparisonWithComparerIntrinsic instead of treating the pair as
                    // equal.
                    valueComparison = ((thisValue != otherValue) ? global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, thisValue, otherValue) : 0);
                }
            }
            int result = valueComparison;
            // A nonzero magnitude result is returned as it is, and the unit is never compared.
            if (result < 0)
            {
                return result;
            }
            if (result > 0)
            {
                return result;
            }
            global::DalleNo.SharedKernel.SpeedUnit thisUnit = this.item2;
            global::DalleNo.SharedKernel.SpeedUnit otherUnit = obj.item2;
            return thisUnit.CompareTo(otherUnit, comparer);
        }

        public int CompareTo(object obj)
        {
            // Casts the argument, so a non-Speed object throws InvalidCastException; null yields
            // 1.
            return this.CompareTo((global::DalleNo.SharedKernel.Speed)obj);
        }

        /// <summary>
        /// Same steps as the typed CompareTo, but the caller's comparer handles the NaN case and is
        /// forwarded to SpeedUnit.CompareTo.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::DalleNo.SharedKernel.Speed other = (global::DalleNo.SharedKernel.Speed)obj;
            if ((object)this == null)
            {
                if ((object)other == null) return 0;
                return -1;
            }
            if ((object)other == null)
            {
                return 1;
            }
            double thisValue = this.item1;
            double otherValue = other.item1;
            int valueComparison;
            if (thisValue < otherValue)
            {
                valueComparison = -1;
            }
            else
            {
                if (thisValue > otherValue)
                {
                    valueComparison = 1;
                }
                else
                {
                    valueComparison = ((thisValue != otherValue) ? global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, thisValue, otherValue) : 0);
                }
            }
            int result = valueComparison;
            if (result < 0)
            {
                return result;
            }
            if (result > 0)
            {
                return result;
            }
            global::DalleNo.SharedKernel.SpeedUnit thisUnit = this.item2;
            global::DalleNo.SharedKernel.SpeedUnit otherUnit = other.item2;
            return thisUnit.CompareTo(otherUnit, comp);
        }

        /// <summary>
        /// Mixes the unit hash first and the magnitude hash second. Each step adds the constant
        /// -1640531527 to the new part plus (hash &lt;&lt; 6) + (hash &gt;&gt; 2) of the running
        /// value. Starting from 0, the first step leaves -1640531527 + unitHash, which the second
        /// step shifts and combines with the double's hash. Swapping the two steps would change
        /// every hash value.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null) return 0;
            int hash = 0;
            double value = this.item1;
            global::DalleNo.SharedKernel.SpeedUnit unit = this.item2;
            hash = -1640531527 + (unit.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, value) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Uses F#'s GenericEqualityComparer, so the plain hash equals the structural hash computed
        /// with that comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares magnitudes with !=, so two NaN magnitudes count as unequal here, unlike in the
        /// typed Equals below. Units are compared only when the magnitudes match, and the comparer
        /// is passed on to SpeedUnit.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            global::DalleNo.SharedKernel.Speed other = obj as global::DalleNo.SharedKernel.Speed;
            // A null or non-Speed argument is unequal.
            if ((object)other == null) return false;
            double thisValue = this.item1;
            double otherValue = other.item1;
            if (thisValue != otherValue) return false;
            global::DalleNo.SharedKernel.SpeedUnit thisUnit = this.item2;
            global::DalleNo.SharedKernel.SpeedUnit otherUnit = other.item2;
            return thisUnit.Equals(otherUnit, comp);
        }

        /// <summary>
        /// Treats two NaN magnitudes as equal and then lets the units decide. Otherwise the
        /// magnitudes must satisfy ==, so 0.0 and -0.0 count as equal. A null argument gives false.
        /// </summary>
        public bool Equals(global::DalleNo.SharedKernel.Speed obj)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            if ((object)obj == null)
            {
                return false;
            }
            double thisValue = this.item1;
            double otherValue = obj.item1;
            bool bothNaN;
            // x != x holds only for NaN, so bothNaN is true exactly when both magnitudes are NaN.
            if (thisValue != thisValue)
            {
                bothNaN = !(otherValue == otherValue);
            }
            else
            {
                bothNaN = false;
            }
            return (bothNaN || thisValue == otherValue) && this.item2.Equals(obj.item2);
        }

        /// <summary>
        /// The as cast turns null or a non-Speed argument into false before the typed Equals runs.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::DalleNo.SharedKernel.Speed other = obj as global::DalleNo.SharedKernel.Speed;
            if ((object)other == null)
            {
                return false;
            }
            return this.Equals(other);
        }
    }
}
