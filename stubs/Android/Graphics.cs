// Stand-in for Android's API (Android.Graphics and .Drawables(.Shapes), Android.Text(.Style), Android.Net, Android.Locations, Android.Provider, Android.Database), written from the app's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.Content;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(int argb) : this((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24)) { }
        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public int ToArgb() => A << 24 | R << 16 | G << 8 | B;
        public static Color Black => new Color(0, 0, 0, 255);
        public static Color White => new Color(255, 255, 255, 255);
        public static Color Red => new Color(255, 0, 0, 255);
        public static Color Transparent => new Color(0, 0, 0, 0);
        /// <summary>"#rrggbb" or "#aarrggbb".</summary>
        public static Color ParseColor(string colorString)
        {
            var v = uint.Parse(colorString.TrimStart('#'), NumberStyles.HexNumber);
            return new Color((int)(colorString.Length == 7 ? v | 0xff000000 : v));
        }
        public override string ToString() => "#" + ToArgb().ToString("x8");
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }
    [Flags] public enum PaintFlags { AntiAlias = 1 }

    public sealed class Typeface : Java.Lang.Object
    {
        Typeface(string family, TypefaceStyle style) { FamilyName = family; Style = style; }
        public string FamilyName { get; }
        public TypefaceStyle Style { get; }
        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.FamilyName ?? Default.FamilyName, style);
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);
    }

    public class Point : Java.Lang.Object
    {
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public sealed class Rect : Java.Lang.Object
    {
        public Rect() { }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }

    public class Matrix : Java.Lang.Object
    {
        internal float ScaleX = 1, ScaleY = 1;
        public virtual void SetScale(float sx, float sy) { ScaleX = sx; ScaleY = sy; }
    }

    public class Paint : Java.Lang.Object
    {
        public sealed class FontMetrics : Java.Lang.Object
        {
            public float Bottom { get; set; }
        }
        public Paint() { }
        public Paint(PaintFlags flags) { AntiAlias = flags.HasFlag(PaintFlags.AntiAlias); }
        public Color Color { get; set; } = Color.Black;
        public virtual bool AntiAlias { get; set; }
        public virtual float TextSize { get; set; } = 12f;
        public virtual float StrokeWidth { get; set; }
        public Typeface Typeface { get; private set; } = Typeface.Default;
        public virtual Typeface SetTypeface(Typeface typeface) => Typeface = typeface;
        // A stand-in text metric: glyphs 0.55 em wide and 0.7 em high, descent 0.25 em.
        public virtual float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.55f;
        public virtual float GetFontMetrics(FontMetrics metrics)
        {
            if (metrics != null) metrics.Bottom = 0.25f * TextSize;
            return 1.15f * TextSize;
        }
        public virtual void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            bounds.Left = 0; bounds.Top = (int)(-0.7f * TextSize); bounds.Right = (int)MeasureText(text.Substring(start, end - start)); bounds.Bottom = 0;
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public class Options : Java.Lang.Object { }
        /// <summary>The app's drawables are blank here: the bitmap of one is a blank pixel that keeps the drawable's id.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            var bitmap = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
            bitmap.ResourceId = id;
            return bitmap;
        }
    }

    /// <summary>An ARGB pixel bitmap; Compress writes it as PNG.</summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        public sealed class Config : Java.Lang.Object { public static Config Argb8888 { get; } = new Config(); }
        public sealed class CompressFormat : Java.Lang.Object { public static CompressFormat Png { get; } = new CompressFormat(); }

        internal readonly int[] Pixels;
        Bitmap(int width, int height) { Width = width; Height = height; Pixels = new int[width * height]; }
        public int Width { get; }
        public int Height { get; }
        /// <summary>The drawable it was decoded from (0 if none).</summary>
        internal int ResourceId { get; set; }
        public bool IsRecycled { get; private set; }
        public void Recycle() => IsRecycled = true;
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("width and height must be > 0");
            return new Bitmap(width, height);
        }
        /// <summary>The part (x, y, width, height) of source, scaled by the matrix.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var result = CreateBitmap(Math.Max(1, (int)Math.Round(width * (m?.ScaleX ?? 1))), Math.Max(1, (int)Math.Round(height * (m?.ScaleY ?? 1))), Config.Argb8888);
            for (int j = 0; j < result.Height; j++)
                for (int i = 0; i < result.Width; i++)
                    result.Pixels[j * result.Width + i] = source.Pixels[(y + j * height / result.Height) * source.Width + x + i * width / result.Width];
            return result;
        }
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (IsRecycled) throw new ArgumentException("Can't compress a recycled bitmap");
            using var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int j = 0; j < Height; j++)
                {
                    z.WriteByte(0);
                    for (int i = 0; i < Width; i++) { var c = Pixels[j * Width + i]; z.Write(new[] { (byte)(c >> 16), (byte)(c >> 8), (byte)c, (byte)(c >> 24) }); }
                }
            stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, Width); BigEndian(header, 4, Height); header[8] = 8; header[9] = 6;
            Chunk(stream, "IHDR", header);
            Chunk(stream, "IDAT", raw.ToArray());
            Chunk(stream, "IEND", Array.Empty<byte>());
            if (stream is ContentResolver.MediaStream media) lock (ContentResolver.Images) ContentResolver.Images[media.Id] = this;
            return true;
        }
        static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xffffffff;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xedb88320 & (uint)-(int)(crc & 1));
            }
            BigEndian(b, 8 + data.Length, (int)~crc);
            s.Write(b);
        }
    }

    /// <summary>Draws into a bitmap: rectangles and bitmaps are painted; text is measured by Paint but not rendered.</summary>
    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap bitmap;
        float dx, dy;
        public Canvas(Bitmap bitmap) { this.bitmap = bitmap; }
        public void Translate(float x, float y) { dx += x; dy += y; }
        public virtual void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            int x0 = Math.Max(0, (int)(left + dx)), y0 = Math.Max(0, (int)(top + dy));
            int x1 = Math.Min(bitmap.Width, (int)(right + dx)), y1 = Math.Min(bitmap.Height, (int)(bottom + dy));
            for (int y = y0; y < y1; y++)
                for (int x = x0; x < x1; x++) bitmap.Pixels[y * bitmap.Width + x] = paint.Color.ToArgb();
        }
        public virtual void DrawText(string text, float x, float y, Paint paint) { }
        public virtual void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            int n = (int)Math.Max(1, Math.Max(Math.Abs(stopX - startX), Math.Abs(stopY - startY)));
            for (int i = 0; i <= n; i++)
                DrawRect(startX + (stopX - startX) * i / n, startY + (stopY - startY) * i / n, startX + (stopX - startX) * i / n + 1, startY + (stopY - startY) * i / n + 1, paint);
        }
        public virtual void DrawBitmap(Bitmap source, float left, float top, Paint paint)
        {
            for (int j = 0; j < source.Height; j++)
                for (int i = 0; i < source.Width; i++)
                {
                    int x = (int)(left + dx) + i, y = (int)(top + dy) + j;
                    if (x >= 0 && y >= 0 && x < bitmap.Width && y < bitmap.Height) bitmap.Pixels[y * bitmap.Width + x] = source.Pixels[j * source.Width + i];
                }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>The resource the drawable was loaded from (0 if none) and its name.</summary>
        public int ResourceId { get; internal set; }
        public string ResourceName { get; internal set; }
        public Rect Bounds { get; } = new Rect();
        public virtual int IntrinsicWidth => 0;
        public virtual int IntrinsicHeight => 0;
        public virtual int MinimumWidth => IntrinsicWidth;
        public virtual int MinimumHeight => IntrinsicHeight;
        public virtual void SetBounds(int left, int top, int right, int bottom) { Bounds.Left = left; Bounds.Top = top; Bounds.Right = right; Bounds.Bottom = bottom; }
        public abstract void Draw(Canvas canvas);
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
        public override void Draw(Canvas canvas) => canvas.DrawRect(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom, new Paint { Color = Color });
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
            ResourceId = bitmap?.ResourceId ?? 0;
            ResourceName = ResourceId == 0 ? null : Android.Content.Res.Resources.NameOf(ResourceId);
        }
        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap?.Width ?? 0;
        public override int IntrinsicHeight => Bitmap?.Height ?? 0;
        public override void Draw(Canvas canvas) { if (Bitmap != null && !Bitmap.IsRecycled) canvas.DrawBitmap(Bitmap, Bounds.Left, Bounds.Top, null); }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object { }
}

namespace Android.Text
{
    public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18 }
    [Flags] public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2 }

    public sealed class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly string text;
        public SpannableString(string source) { text = source ?? ""; }
        public IList<(Java.Lang.Object what, int start, int end, SpanTypes flags)> Spans { get; } = new List<(Java.Lang.Object, int, int, SpanTypes)>();
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end, flags));
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
        public override string ToString() => text;
    }

    public class TextPaint : Android.Graphics.Paint { }

    public sealed class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount) { Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }
    public abstract class MetricAffectingSpan : CharacterStyle
    {
        public abstract void UpdateMeasureState(TextPaint textPaint);
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }

    public sealed class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;
        public bool IsConnectedOrConnecting => true;
    }
    /// <summary>The network: connected unless env ANDROID_OFFLINE is set.</summary>
    public sealed class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("ANDROID_OFFLINE")) ? new NetworkInfo() : null;
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public virtual double Latitude { get; set; }
        public virtual double Longitude { get; set; }
    }

    /// <summary>A provider is enabled when a position is set (env ANDROID_LOCATION = "latitude,longitude").</summary>
    public sealed class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps", NetworkProvider = "network";
        public bool IsProviderEnabled(string provider) => !string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("ANDROID_LOCATION"));
    }
}

namespace Android.Provider
{
    public enum ThumbnailKind { MiniKind = 1, FullScreenKind = 2, MicroKind = 3 }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
                public static class InterfaceConsts
                {
                    public const string Title = "title", Description = "description", MimeType = "mime_type";
                }
            }
            public static class Thumbnails
            {
                public const string Kind = "kind", ImageId = "image_id", Height = "height", Width = "width";
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/thumbnails");
                /// <summary>The stored image scaled to fit 512x384 (mini) or 96x96 (micro); null if there is none.</summary>
                public static Android.Graphics.Bitmap GetThumbnail(ContentResolver cr, long origId, ThumbnailKind kind, Android.Graphics.BitmapFactory.Options options)
                {
                    Android.Graphics.Bitmap image;
                    lock (ContentResolver.Images) if (!ContentResolver.Images.TryGetValue(origId, out image)) return null;
                    float scale = Math.Min(1f, kind == ThumbnailKind.MicroKind ? Math.Min(96f / image.Width, 96f / image.Height) : Math.Min(512f / image.Width, 384f / image.Height));
                    var m = new Android.Graphics.Matrix();
                    m.SetScale(scale, scale);
                    return Android.Graphics.Bitmap.CreateBitmap(image, 0, 0, image.Width, image.Height, m, true);
                }
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable { }
}
