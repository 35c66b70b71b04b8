/*
 * Detects an image stream's format by comparing its leading bytes with a table of known
 * signatures, and decodes a stream into a frozen bitmap rendered over a white background. Check
 * and ReadFromStream both read from the start of the stream and put its position back afterwards,
 * so callers can probe a stream before decoding it. GetBitmapImageFromStream rewinds the stream,
 * decodes it at an optional reduced width, and passes the result to GetRenderTarget. FillOutValues
 * writes results back into a plugin's loading parameters, according to which query flags are set.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velnetro.Stagsi.Plugins;

namespace Velnetro.Stags.Images.Helpers
{
    public static class FileMagic
    {
        /// <summary>
        /// Maps a format name to the bytes that must begin a stream of that format. Check returns
        /// the key of the first entry that matches.
        /// </summary>
        public static Dictionary<string, byte[]> Signatures = new Dictionary<string, byte[]> {
            { "bmp", new byte[] { 0x42, 0x4D } },
            { "jpg", new byte[] { 0xFF, 0xD8, 0xFF }},
            { "png", new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A } },
            { "gif", new byte[] { 0x47, 0x49, 0x46 } },
            { "psd", new byte[] { 0x38, 0x42, 0x50, 0x53 } },
        };

        public static string Check(Stream stream)
        {
            // An absent or empty stream has no format, so the result is null rather than an
            // exception.
            if (stream == null || stream.Length == 0)
            {
                return null;
            }

            foreach (var item in Signatures)
            {
                // Signatures longer than the stream are skipped, because the stream cannot contain
                // them.
                if (stream.Length >= item.Value.Length)
                {
                    // Each candidate reads again from offset zero, so every comparison starts at
                    // the first byte.
                    var magic = ReadFromStream(stream, item.Value.Length);
                    bool matches = true;
                    for (int j = 0; j < magic.Length; j++)
                    {
                        if (magic[j] != item.Value[j])
                        {
                            matches = false;
                            break;
                        }
                    }

                    if (matches)
                    {
                        return item.Key;
                    }
                }
            }

            // Null means no signature in the table matched.
            return null;
        }

        private static byte[] ReadFromStream(Stream stream, int length)
        {
            // The caller's position is saved here and restored in the finally block, even if Read
            // throws.
            var pos = stream.Position;
            stream.Seek(0, SeekOrigin.Begin);
            var arr = new byte[length];
            try
            {
                stream.Read(arr, 0, length);
            }
            finally
            {
                stream.Seek(pos, SeekOrigin.Begin);
            }
            return arr;
        }

        public static ImageSource GetBitmapImageFromStream(Stream ws, int decodePixelWidth, int originalWidth, int originalHeight)
        {
            ws.Position = 0;
            // The size is reduced only when decodePixelWidth is positive and smaller than the
            // original width. The height keeps the aspect ratio: for 1000x500 with a width of 200,
            // the ratio is 2.0 and the height becomes 100.
            if (decodePixelWidth > 0 && decodePixelWidth < originalWidth)
            {
                double ratio = (double)originalWidth / originalHeight;
                originalWidth = decodePixelWidth;
                originalHeight = (int)(originalWidth / ratio);
            }

            var bi = new BitmapImage();
            bi.BeginInit();
            bi.DecodePixelWidth = originalWidth;
            bi.DecodePixelHeight = originalHeight;
            bi.StreamSource = ws;
            bi.CreateOptions = BitmapCreateOptions.None;
            bi.CacheOption = BitmapCacheOption.None;
            bi.EndInit();
            // Freezing makes the decoded image read-only before it is drawn into the render
            // target.
            bi.Freeze();

            return GetRenderTarget(bi);
        }

        public static RenderTargetBitmap GetRenderTarget(BitmapImage result)
        {
            if (result == null)
            {
                return null;
            }

            var dv = new DrawingVisual();
            DrawingContext drawingContext = dv.RenderOpen();
            Rect rect1 = new Rect(0, 0, result.PixelWidth, result.PixelHeight);
            // The white rectangle is painted first, so transparent pixels in the image come out
            // white in the result.
            drawingContext.DrawRectangle(Brushes.White, null, rect1);
            drawingContext.DrawImage(result, rect1);

            // The system DPI is read through reflection from non-public static properties of
            // SystemParameters. The "Dpi" property serves as the vertical value.
            PropertyInfo dpiXProperty = typeof(SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static);
            PropertyInfo dpiYProperty = typeof(SystemParameters).GetProperty("Dpi", BindingFlags.NonPublic | BindingFlags.Static);

            drawingContext.Close();

            int DpiWidth = (int)dpiXProperty.GetValue(null, null);
            int DpiHeight = (int)dpiYProperty.GetValue(null, null);

            // The pixel size is scaled by DPI over 96. For example, 200 pixels at 144 DPI gives
            // 300.
            int width = (int)(result.PixelWidth * DpiWidth / 96.0);
            int height = (int)(result.PixelHeight * DpiHeight / 96.0);

            var rtb = new RenderTargetBitmap(width, height, DpiWidth, DpiHeight, PixelFormats.Default);
            rtb.Render(dv);
            rtb.Freeze();

            return rtb;
        }


        public static void FillOutValues(IImageLoadingV1 parameters, double outWidth, double outHeight, string outFormat)
        {
            // A QueryOnly value of zero means a full load, so only Format is reported. Otherwise
            // each flag selects one output: Width|Format (5) sets Width and Format but leaves
            // Height alone.
            if (parameters.QueryOnly == 0)
            {
                parameters.Format = outFormat;
                return;
            }

            if ((parameters.QueryOnly & QueryOnlyEnum.Width) == QueryOnlyEnum.Width)
            {
                parameters.Width = outWidth;
            }
            if ((parameters.QueryOnly & QueryOnlyEnum.Height) == QueryOnlyEnum.Height)
            {
                parameters.Height = outHeight;
            }
            if ((parameters.QueryOnly & QueryOnlyEnum.Format) == QueryOnlyEnum.Format)
            {
                parameters.Format = outFormat;
            }
        }
    }
}
