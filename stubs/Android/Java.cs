// Stand-in for Android's Java API (Java.Lang, Java.Lang.Reflect, Java.IO, Java.Util, Java.Interop), written from the app's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        readonly string text; // a string handed over as a Java object
        public Object() { }
        Object(string text) { this.text = text; }
        public static implicit operator Object(string value) => value == null ? null : new Object(value);
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
        public override string ToString() => text ?? base.ToString();
    }

    public interface ICharSequence : IEnumerable<char> { }

    // A plain text as a char sequence (what a text view hands to its filter).
    internal sealed class CharSequence : Object, ICharSequence
    {
        readonly string s;
        public CharSequence(string s) { this.s = s ?? ""; }
        public IEnumerator<char> GetEnumerator() => s.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => s.GetEnumerator();
        public override string ToString() => s;
    }

    public sealed class Class : Object
    {
        public System.Type Type { get; }
        Class(System.Type type) { Type = type; }
        public static Class FromType(System.Type type) => new Class(type);
        public string Name => Type.FullName;
        public Reflect.Field GetField(string name) =>
            new Reflect.Field(Type.GetField(name) ?? throw new NoSuchFieldException(name));
    }

    /// <summary>Exit does not end the host process: Exited is raised with the status.</summary>
    public sealed class Runtime : Object
    {
        static readonly Runtime runtime = new Runtime();
        public static Runtime GetRuntime() => runtime;
        public static event Action<int> Exited;
        public void Exit(int status) => Exited?.Invoke(status);
    }

    public sealed class StringBuilder : Object
    {
        readonly System.Text.StringBuilder sb = new System.Text.StringBuilder();
        public StringBuilder Append(string str) { sb.Append(str); return this; }
        public override string ToString() => sb.ToString();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }
    public class IllegalStateException : Throwable { public IllegalStateException(string message = null) : base(message) { } }
    public class NoSuchFieldException : Throwable { public NoSuchFieldException(string message) : base(message) { } }
}

namespace Java.Lang.Reflect
{
    public sealed class Field : Java.Lang.Object
    {
        readonly System.Reflection.FieldInfo field;
        internal Field(System.Reflection.FieldInfo field) { this.field = field; }
        public int GetInt(Java.Lang.Object @object) => (int)field.GetValue(@object);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public string Path { get; }
        public File(string path) { Path = path; }
        public File(File parent, string child) { Path = System.IO.Path.Combine(parent.Path, child); }
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public bool Mkdirs() { if (Exists()) return false; System.IO.Directory.CreateDirectory(Path); return true; }
        public override string ToString() => Path;
    }
    public class IOException : Java.Lang.Throwable { public IOException(string message = null) : base(message) { } }
    public class FileNotFoundException : IOException { public FileNotFoundException(string message = null) : base(message) { } }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public string Language { get; }
        public string Country { get; }
        public Locale(string language) : this(language, "") { }
        public Locale(string language, string country) { Language = (language ?? "").ToLowerInvariant(); Country = (country ?? "").ToUpperInvariant(); }
        public static Locale English { get; } = new Locale("en");
        static Locale @default = FromCulture(CultureInfo.CurrentCulture);
        public static Locale Default { get => @default; set => @default = value ?? throw new ArgumentNullException(nameof(value)); }
        static Locale FromCulture(CultureInfo ci)
        {
            var parts = ci.Name.Split('-');
            return ci.Name.Length == 0 ? new Locale("en", "US") : new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : "");
        }
        /// <summary>The language's name (in English; the app only asks for it in English).</summary>
        public string GetDisplayLanguage(Locale inLocale)
        {
            try { return new CultureInfo(Language).EnglishName; } catch (CultureNotFoundException) { return Language; }
        }
        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
        public override bool Equals(object obj) => obj is Locale l && l.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();
    }

    public class ArrayList : Java.Lang.Object, IEnumerable
    {
        readonly List<object> items;
        public ArrayList(ICollection c) { items = new List<object>(); foreach (var o in c) items.Add(o); }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public enum CalendarField { HourOfDay = 11, Minute = 12, Second = 13, Millisecond = 14 }

    public sealed class Calendar : Java.Lang.Object
    {
        DateTime time = DateTime.Now;
        public static Calendar Instance => new Calendar();
        public void Set(CalendarField field, int value)
        {
            var t = time;
            time = field switch
            {
                CalendarField.HourOfDay => t.AddHours(value - t.Hour),
                CalendarField.Minute => t.AddMinutes(value - t.Minute),
                CalendarField.Second => t.AddSeconds(value - t.Second),
                _ => t.AddMilliseconds(value - t.Millisecond),
            };
        }
        public long TimeInMillis => new DateTimeOffset(time).ToUnixTimeMilliseconds();
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name = null) { Name = name; }
        public string Name { get; }
    }
}
