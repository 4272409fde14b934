/*
 * Renders the custom list on Android and, when a ShareMeteogram message arrives, turns the whole
 * list into one shareable image. Share runs three steps in order. GetListViews measures and lays
 * out every adapter row off-screen. GetBitmapsFromItems draws each row into its own bitmap.
 * getWholeListViewItemsToBitmap stacks those bitmaps below a header made of a logo strip, a
 * web-address strip and a strip with the name and date range. The combined PNG is written to the
 * media store by insertImage, and the returned content URI is offered through an ActionSend
 * chooser. The subscription made in the constructor lasts until Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DalleNo.Droid.Renderers;
using DalleNo.Views.Controls;
using DalleNo.ViewModel;
using XLabs.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WView = Android.Views.View;
using Color = Android.Graphics.Color;
using Rect = Android.Graphics.Rect;
using ListView = Xamarin.Forms.ListView;
[assembly: ExportRenderer(typeof(DalleNo.Views.Controls.CustomListView), typeof(CustomListViewRenderer))]

namespace DalleNo.Droid.Renderers {
    public class CustomListViewRenderer : ListViewRenderer {
        public CustomListViewRenderer() {
            // The subscription is keyed by this renderer instance, so every live renderer of this
            // type reacts to each message. The share is logged before the image is built.
            MessagingCenter.Subscribe<ShareMeteogramMessage>(this, "ShareMeteogram",
                (s => {
                    Resolver.Resolve<IUserExperienceLogger>().MeteogramShared();
                    Share(s.UserName, s.Name, s.Start, s.End, s.Action);
                }), null);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e) {
            base.OnElementChanged(e);
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            MessagingCenter.Unsubscribe<ShareMeteogramMessage>(this, "ShareMeteogram");
        }

        /// <summary>
        /// Asks the native adapter for a row view at every position, passing null as convertView so
        /// a new view is requested. It measures each row at the list's width with unbounded height
        /// and lays it out at the origin, so rows that are not on screen still get a real size. It
        /// returns the width, the summed row heights, the row count and the views, in that order.
        /// </summary>
        Tuple<int, int, int, List<WView>> GetListViews(){
            var listView = Control;
            var adapter = listView.Adapter;

            // The row count is the item count plus one, e.g. 5 items give positions 0 to 5.
            // ItemsSource must not be null here, since Count enumerates it.
            var count = Count(Element.ItemsSource) + 1;
            var height = 0;
            var views = new List<WView>();

            for (var i = 0; i < count; i++) {
                var viewCell = adapter.GetView(i, null, listView);
                // Exactly pins each row to the list width. Unspecified with 0 lets the row choose
                // its own height, which is then added to the running total.
                viewCell.Measure(WView.MeasureSpec.MakeMeasureSpec(listView.Width, MeasureSpecMode.Exactly), WView.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                viewCell.Layout(0, 0, viewCell.MeasuredWidth, viewCell.MeasuredHeight);
                viewCell.Invalidate();
                views.Add(viewCell);
                height += viewCell.MeasuredHeight;
            }
            return Tuple.Create(listView.MeasuredWidth, height, count, views);
        }


        /// <summary>
        /// Draws each laid-out row onto a canvas backed by a new ARGB bitmap of the row's measured
        /// size, keeping the order of the views. The caller owns the bitmaps, and
        /// getWholeListViewItemsToBitmap recycles them after copying.
        /// </summary>
        List<Bitmap> GetBitmapsFromItems(List<WView> views){
            var bmps = new List<Bitmap>();
            foreach (var view in views) {
                var bitmap = Bitmap.CreateBitmap(view.MeasuredWidth, view.MeasuredHeight, Bitmap.Config.Argb8888);
                var canvas = new Canvas(bitmap);
                view.Draw(canvas);

                bmps.Add(bitmap);
            }
            return bmps;
        } 

        Bitmap getWholeListViewItemsToBitmap(int width, int height, int itemsCount, List<Bitmap> bmps, string name, DateTime start, DateTime end){
            const int webAddressFontSize = 12;
            const int dateFontSize = 14;
            // Font sizes are in scaled pixels and are multiplied by ScaledDensity, so 12 at a
            // scaled density of 3 becomes 36 px.
            var scaledWebAddressFontSize = webAddressFontSize * Xamarin.Forms.Forms.Context.Resources.DisplayMetrics.ScaledDensity;
            var scaledDateFontSize = dateFontSize * Xamarin.Forms.Forms.Context.Resources.DisplayMetrics.ScaledDensity;

            //BLUE LOGO background
            var paint = new Paint(PaintFlags.AntiAlias);
            var fontMetrics = new Paint.FontMetrics();

            paint.Color = Color.ParseColor("#b2ebf2");
            paint.TextSize = scaledWebAddressFontSize;
            // The metrics are read at the web-address text size. Their Bottom value feeds every
            // later height that reserves room for the two text strips.
            paint.GetFontMetrics(fontMetrics);
            //PADDING_BETWEEN_TEXT
            const int paddingBetweenText = 15;
            //PADDING_TEXT
            const int paddingTextVertically = 50;
            var webAddress = "www.weather-share.example";

            // The header is 1.5 times the average row height, e.g. 4 rows totalling 800 px average
            // 200 px and give a 300 px header.
            var headerHeight = ((1.5f) * height) / itemsCount;
            // The height is the header plus the rows plus the text area (font Bottom + 50 + 50).
            // itemTop adds exactly the same text area before drawing the rows, so the last row
            // ends on the bottom edge.
            var image = Bitmap.CreateBitmap(
                width, 
                (int)(headerHeight + height + fontMetrics.Bottom + paddingTextVertically + 50f), //Extra padding
                Bitmap.Config.Argb8888);
            var canvas = new Canvas(image);

            var bitmapPaint = new Paint(PaintFlags.AntiAlias);

            var itemTop = 0;
            canvas.DrawRect(0, 0, width, headerHeight, new Paint { AntiAlias = true, Color = Color.ParseColor("#b2ebf2") });

            paint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Bold));
            //CANVAS
            var logo = Forms.Context.Resources.GetDrawable(Resource.Drawable.Logo_DalleNo_context);
            // The logo's minimum size is scaled to fit inside the width by headerHeight box while
            // keeping its aspect ratio.
            var logoSize = CalculateResizeToFit(new Xamarin.Forms.Size(logo.MinimumWidth, logo.MinimumHeight),
                new Xamarin.Forms.Size(width, headerHeight));
            // The logo is centred horizontally and clamped to x = 0 when it is wider than the
            // image; SetBounds takes right and bottom coordinates, so the right edge is the left
            // edge plus the scaled width.
            var logoLeft = (int)(width / 2 - logoSize.Width / 2) < 0 ? 0 : (int)(width / 2 - logoSize.Width / 2);
            logo.SetBounds(logoLeft, 0,
                logoLeft + (int)logoSize.Width,
            (int)logoSize.Height);
            logo.Draw(canvas);

            //DATA PREPARATION
            canvas.DrawRect(0, headerHeight - 2, width, headerHeight + fontMetrics.Bottom + paddingTextVertically + 50f, paint);
            var webAddressWidth = paint.MeasureText(webAddress);
            var webAddressBounds = new Rect();
            // The bounds of a single lowercase letter serve as the text height when centring the
            // address vertically in its strip.
            paint.GetTextBounds("a", 0, 1, webAddressBounds);
            paint.Color = Color.White;
            // A white strip directly under the header, 2 × 15 px of padding plus that letter
            // height tall.
            canvas.DrawRect(0, headerHeight, width, headerHeight + (2 * paddingBetweenText + webAddressBounds.Height()), paint);
            paint.Color = Color.ParseColor("#295069");
            var webAddressX = ((width / 2) - (webAddressWidth / 2));
            // The baseline sits half the strip plus half the letter below the header, so the
            // letter's middle lands on the strip's middle. Example: header 300 and letter 20 give
            // 300 + 25 + 10 = 335.
            var webAddressY = headerHeight + ((2 * paddingBetweenText + webAddressBounds.Height()) / 2) + (webAddressBounds.Height() / 2);
            canvas.DrawText(webAddress, webAddressX < 0 ? 0 : webAddressX, webAddressY, paint);



            paint.Color = Color.ParseColor("#e74538");
            paint.TextSize = scaledDateFontSize;



            var content = string.Empty;
            // One date when start and end fall on the same calendar day, otherwise "start - end",
            // both formatted as dd.MM.yyyy.
            if (start.Date == end.Date) {
                content = start.ToString("dd.MM.yyyy");
            } else {
                content = string.Format("{0} - {1}", start.ToString("dd.MM.yyyy"), end.ToString("dd.MM.yyyy"));
            }
            var text = string.Format("{0} {1}", name, content);
            var textBounds = new Rect();
            paint.GetTextBounds("A", 0, 1, textBounds);

            // The x coordinate that centres the text, clamped to 0 below when the text is wider
            // than the image.
            var textX = (((width / 2) - (paint.MeasureText(text) / 2)));
            // The name-and-date strip runs from the end of the white address strip down to
            // textHeight, which is the same bottom edge used for the image height and for itemTop.
            var paginationTopTextY = headerHeight + 2 * paddingBetweenText + webAddressBounds.Height();
            var textHeight = (int)(headerHeight + fontMetrics.Bottom + paddingTextVertically + 50f);
            // The baseline centres a capital letter in that strip. Example: top 350, bottom 500
            // and letter 30 give 350 + 75 + 15 = 440.
            var textY = paginationTopTextY + ((textHeight - paginationTopTextY) / 2f + textBounds.Height() / 2);
            canvas.DrawText(text, textX < 0 ? 0 : textX, textY, paint);

            itemTop += (int)(headerHeight + fontMetrics.Bottom + paddingTextVertically + 50f);
            for (int i = 0; i < bmps.Count; i++) {
                var bmp = bmps[i];
                canvas.DrawBitmap(bmp, 0, itemTop, bitmapPaint);
                itemTop += bmp.Height;
                // Each row bitmap is recycled right after it is copied, so the list passed in
                // holds only recycled bitmaps afterwards.
                bmp.Recycle();
                bmp = null;

            }
            return image;


        }


        /// <summary>
        /// Scales imageSize by the smaller of the width and height ratios, so the result fits
        /// inside boxSize with its aspect ratio kept, and rounds each side to a whole number.
        /// Example: 400×100 into 300×150 gives ratios 0.75 and 1.5, so the result is 300×75.
        /// </summary>
        public static Xamarin.Forms.Size CalculateResizeToFit(Xamarin.Forms.Size imageSize, Xamarin.Forms.Size boxSize) {
            var widthRatio = boxSize.Width / imageSize.Width;
            var heightRatio = boxSize.Height / imageSize.Height;
            var minRatio = Math.Min(widthRatio, heightRatio);

            return new Xamarin.Forms.Size(
                (int)Math.Round(imageSize.Width * minRatio),
                (int)Math.Round(imageSize.Height * minRatio)
            );
        }

        /// <summary>
        /// Counts by enumerating once, since the source is only known as IEnumerable.
        /// </summary>
        int Count(System.Collections.IEnumerable enumerable){
            var count = 0;
            foreach (var item in enumerable){
                count++;
            }
            return count;
        }

        /// <summary>
        /// The method is async void, so the caller gets no task to await or observe. It shows the
        /// spinner, gathers the measured row views before the first await, then draws, saves and
        /// builds the intent inside Task.Run. The caller's action runs in the continuation whether
        /// that work succeeded or failed.
        /// </summary>
        public async void Share(string userName, string name, DateTime start, DateTime end, Action action) {
            Resolver.Resolve<ISpinnerService>().ShowSpinner();

            var views = GetListViews();
            await Task.Delay(1000);
            GC.Collect();
            var intent = await Task.Run<Intent>(() => {
                    var bmps = GetBitmapsFromItems(views.Item4);
                    var bmpConcat = getWholeListViewItemsToBitmap(views.Item1, views.Item2, views.Item3, bmps,
                        userName + " - " + name, start, end);
                    // Ensures DCIM/Camera exists on external storage before inserting into the
                    // media store.
                    fixMediaDir();
                    string url = insertImage(Xamarin.Forms.Forms.Context.ContentResolver, bmpConcat,
                        "DalleNo-ShareImage", null);
                    // insertImage returns null when the insert or the write fails, and then no
                    // share intent is built.
                    if (url == null) {
                        return null;
                    }
                    var uri = Android.Net.Uri.Parse(url);
                    var sendIntent = new Android.Content.Intent(Android.Content.Intent.ActionSend);
                    sendIntent.SetType("image/*");
                    sendIntent.PutExtra(Intent.ExtraStream, uri);
                    return sendIntent;
                }).ContinueWith(task => {
                    action();
                    // A failed drawing opens no share dialog, as a failed save does.
                    return task.IsFaulted ? null : task.Result;
                });

            // The spinner is hidden after the continuation, before deciding whether to show the
            // chooser.
            Resolver.Resolve<ISpinnerService>().HideSpinner();

            // A null intent, from a failed save or a faulted drawing task, skips the chooser.
            if (intent != null) {
                Forms.Context.StartActivity(Intent.CreateChooser(intent, "Share DalleNo"));
            }
        }



        /// <summary>
        /// Creates DCIM/Camera under external storage when it is missing, and does nothing when
        /// there is no storage directory.
        /// </summary>
        void fixMediaDir() {
            var sdcard = Android.OS.Environment.ExternalStorageDirectory;
            if (sdcard != null) {
                var mediaDir = new Java.IO.File(sdcard, "DCIM/Camera");
                if (!mediaDir.Exists()) {
                    mediaDir.Mkdirs();
                }
            }
        }

        /// <summary>
        /// Inserts an image row with title, description and PNG MIME type, then writes the bitmap
        /// into that row as PNG at quality 100. After that it fetches the mini thumbnail and stores
        /// a 50×50 micro thumbnail made from it. It returns the new content URI as a string, or
        /// null. With a null source, or on any exception after the insert, the inserted row is
        /// deleted so no empty entry remains.
        /// </summary>
        public static string insertImage(ContentResolver cr, Bitmap source, string title, string description){
            var values = new ContentValues();
            values.Put(MediaStore.Images.Media.InterfaceConsts.Title, title);
            values.Put(MediaStore.Images.Media.InterfaceConsts.Description, description);
            values.Put(MediaStore.Images.Media.InterfaceConsts.MimeType, "image/png");

            Android.Net.Uri url = null;
            string stringUrl = null;    /* value to be returned */
            try {
                url = cr.Insert(MediaStore.Images.Media.ExternalContentUri, values);

                if (source != null) {
                    System.IO.Stream imageOut = cr.OpenOutputStream(url);
                    try {
                        source.Compress(Bitmap.CompressFormat.Png, 100, imageOut);
                    } finally {
                        imageOut.Close();
                    }

                    // The image id is parsed from the last path segment of the returned content
                    // URI.
                    long id = ContentUris.ParseId(url);
                    // Wait until MINI_KIND thumbnail is generated.
                    Bitmap miniThumb = MediaStore.Images.Thumbnails.GetThumbnail(
                        cr, id, ThumbnailKind.MiniKind, null);
                    // This is for backward compatibility.
                    StoreThumbnail(cr, miniThumb, id, 50F, 50F, (int)ThumbnailKind.MicroKind);
                } else {
                    cr.Delete(url, null, null);
                    url = null;
                }
            } catch (Exception e) {
                if (url != null) {
                    cr.Delete(url, null, null);
                    url = null;
                }
            }

            if (url != null) {
                stringUrl = url.ToString();
            }


            return stringUrl;
        }

        /// <summary>
        /// Scales source to width × height with a matrix, e.g. 512×384 to 50×50 uses factors 50/512
        /// and 50/384. It inserts a thumbnail row linked to the image id with the given kind and
        /// the scaled size, then writes the PNG into it. It returns the scaled bitmap, or null when
        /// opening or writing the stream raises a file or IO error.
        /// </summary>
        static Bitmap StoreThumbnail(ContentResolver cr, Bitmap source, long id, float width, float height, int kind) {
            Matrix matrix = new Matrix();
            float scaleX = width / source.Width;
            float scaleY = height / source.Height;
            matrix.SetScale(scaleX, scaleY);
            Bitmap thumb = Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, true);
            ContentValues values = new ContentValues(4);
            values.Put(MediaStore.Images.Thumbnails.Kind, kind);
            values.Put(MediaStore.Images.Thumbnails.ImageId, (int)id);
            values.Put(MediaStore.Images.Thumbnails.Height, thumb.Height);
            values.Put(MediaStore.Images.Thumbnails.Width, thumb.Width);
            Android.Net.Uri url = cr.Insert(MediaStore.Images.Thumbnails.ExternalContentUri, values);

            try {
                System.IO.Stream thumbOut = cr.OpenOutputStream(url);
                thumb.Compress(Bitmap.CompressFormat.Png, 100, thumbOut);
                thumbOut.Close();
                return thumb;
            } catch (Java.IO.FileNotFoundException ex) {
                return null;
            } catch (Java.IO.IOException ex) {
                return null;
            }
        }
    }


}
