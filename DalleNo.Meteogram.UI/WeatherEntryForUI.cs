namespace DalleNo.Meteogram.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.FSharp.Core;
    using DalleNo.SharedKernel;

    // Records of the meteogram rows. Where rows are compared (PointWeatherEntryForUI, the widget),
    // equality, hash and order are F#'s structural ones, worked out over a tuple of the fields.

    /// <summary>A piece of styled text: the hour column's "HH." and "mm".</summary>
    public sealed class Span : IEquatable<Span>, IStructuralEquatable
    {
        internal readonly string text;
        internal readonly double fontSize;
        public Span(string text, double fontSize) { this.text = text; this.fontSize = fontSize; }
        public string Text => text;
        public double FontSize => fontSize;
        IStructuralEquatable Fields => Tuple.Create(text, fontSize);
        public bool Equals(object obj, IEqualityComparer comp) => obj is Span s && Fields.Equals(s.Fields, comp);
        public int GetHashCode(IEqualityComparer comp) => Fields.GetHashCode(comp);
        public bool Equals(Span obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
        public override bool Equals(object obj) => Equals(obj as Span);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>Plain ARGB copy (components 0..1) of a Color, for the widget.</summary>
    public sealed class ArgbColor : IEquatable<ArgbColor>, IStructuralEquatable, IComparable<ArgbColor>, IComparable, IStructuralComparable
    {
        internal readonly double a;
        internal readonly double r;
        internal readonly double g;
        internal readonly double b;
        public ArgbColor(double a, double r, double g, double b) { this.a = a; this.r = r; this.g = g; this.b = b; }
        public double A => a;
        public double R => r;
        public double G => g;
        public double B => b;
        Tuple<double, double, double, double> Fields => Tuple.Create(a, r, g, b);
        public int CompareTo(object obj, IComparer comp) => obj == null ? 1 : ((IStructuralComparable)Fields).CompareTo(((ArgbColor)obj).Fields, comp);
        public int CompareTo(ArgbColor obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        public int CompareTo(object obj) => CompareTo((ArgbColor)obj);
        public bool Equals(object obj, IEqualityComparer comp) => obj is ArgbColor c && ((IStructuralEquatable)Fields).Equals(c.Fields, comp);
        public int GetHashCode(IEqualityComparer comp) => ((IStructuralEquatable)Fields).GetHashCode(comp);
        public bool Equals(ArgbColor obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
        public override bool Equals(object obj) => Equals(obj as ArgbColor);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>Row label: short day name, hour spans and the exact time.</summary>
    public sealed class DateEntry : IEquatable<DateEntry>, IStructuralEquatable
    {
        internal readonly string date;
        internal readonly IEnumerable<Span> hour;
        internal readonly DateTime fullDate;
        public DateEntry(string date, IEnumerable<Span> hour, DateTime fullDate) { this.date = date; this.hour = hour; this.fullDate = fullDate; }
        public string Date => date;
        public IEnumerable<Span> Hour => hour;
        public DateTime FullDate => fullDate;
        IStructuralEquatable Fields => Tuple.Create(date, hour, fullDate);
        public bool Equals(object obj, IEqualityComparer comp) => obj is DateEntry d && Fields.Equals(d.Fields, comp);
        public int GetHashCode(IEqualityComparer comp) => Fields.GetHashCode(comp);
        public bool Equals(DateEntry obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
        public override bool Equals(object obj) => Equals(obj as DateEntry);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>Temperature text with the colour of its band (Formatting.getTemperatureColor and its ArgbColor copy Formatting.getTemperatureColorRef).</summary>
    public sealed class TemperatureEntryForUI : IEquatable<TemperatureEntryForUI>, IStructuralEquatable
    {
        internal readonly string temperatureText;
        internal readonly Color temperatureColor;
        internal readonly ArgbColor temperatureColorRef;
        public TemperatureEntryForUI(string temperatureText, Color temperatureColor, ArgbColor temperatureColorRef) { this.temperatureText = temperatureText; this.temperatureColor = temperatureColor; this.temperatureColorRef = temperatureColorRef; }
        public string TemperatureText => temperatureText;
        public Color TemperatureColor => temperatureColor;
        public ArgbColor TemperatureColorRef => temperatureColorRef;
        IStructuralEquatable Fields => Tuple.Create(temperatureText, temperatureColor, temperatureColorRef);
        public bool Equals(object obj, IEqualityComparer comp) => obj is TemperatureEntryForUI t && Fields.Equals(t.Fields, comp);
        public int GetHashCode(IEqualityComparer comp) => Fields.GetHashCode(comp);
        public bool Equals(TemperatureEntryForUI obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
        public override bool Equals(object obj) => Equals(obj as TemperatureEntryForUI);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>One row of the route meteogram: PointWeatherEntryForUI with a route record.</summary>
    public sealed class WeatherEntryForUI
    {
        internal readonly DateEntry date;
        internal readonly TemperatureEntryForUI temperature;
        internal readonly string expect;
        internal readonly Color background;
        internal readonly string pressureText;
        internal readonly string weatherImage;
        internal readonly string windImage;
        internal readonly TrackMeteogramBuilder.TrackWeatherRecord record;
        public WeatherEntryForUI(DateEntry date, TemperatureEntryForUI temperature, string expect, Color background, string pressureText, string weatherImage, string windImage, TrackMeteogramBuilder.TrackWeatherRecord record)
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
        public DateEntry Date => date;
        public TemperatureEntryForUI Temperature => temperature;
        public string Expect => expect;
        public Color Background => background;
        public string PressureText => pressureText;
        public string WeatherImage => weatherImage;
        public string WindImage => windImage;
        public TrackMeteogramBuilder.TrackWeatherRecord Record => record;
    }
}
