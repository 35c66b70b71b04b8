/*
 * Reads images from the WPF clipboard and writes images and text to it. Reading tries, in order, a
 * PNG stream, a DIB stream, an InteropBitmap stored under the BitmapSource type name or the Bitmap
 * format, and finally a file-drop list, where the first file that loads as a BitmapImage wins.
 * Writing clears the clipboard, fills a fresh DataObject with PNG, DIB (built by DibHelper) and
 * Bitmap forms of the same image, and then places it. Every reader swallows its exceptions and
 * reports failure only through its bool result and a null image.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Velnetro.Components.Common
{
    public static class ClipboardHelper
    {
        /// <summary>
        /// Custom clipboard format name for the PNG bytes; SetImageAsPng and TryGetPngImage must
        /// use the same string to find each other's data.
        /// </summary>
        private const string PngDataFormat = "PNG";

        public static bool TryGetImage(out ImageSource source)
        {
            // Formats embedded in the data object are tried first; the file-drop list is consulted
            // only when none of them yields an image.
            return TryGetBestFormatImage(out source)|| TryGetFromFile(out source);
        }

        /// <summary>
        /// The updater fills the DataObject and must invoke the supplied callback to publish it, so
        /// publishing can happen later than this call. Until the callback runs, the clipboard stays
        /// cleared; an updater that never invokes it leaves the clipboard empty.
        /// </summary>
        public static void SetData(Action<DataObject, Action> clipboardDataUpdater)
        {
            if (clipboardDataUpdater == null)
            {
                throw new ArgumentNullException("clipboardDataUpdater");
            }

            Clipboard.Clear();
            var data = new DataObject();

            clipboardDataUpdater.Invoke(data, () =>
            {
                // Passing true keeps the data on the clipboard after the application exits.
                Clipboard.SetDataObject(data, true);
            });
        }

        public static void SetImage(BitmapSource imageSource)
        {
            if (imageSource == null)
            {
                throw new ArgumentNullException("imageSource");
            }

            Clipboard.Clear();
            var data = new DataObject();

            SetImage(imageSource, data);
            Clipboard.SetDataObject(data, true);
        }

        /// <summary>
        /// Same as the one-argument overload, but the caller may add extra formats after the image
        /// formats and before publishing; a null updater is allowed and skipped.
        /// </summary>
        public static void SetImage(BitmapSource imageSource, Action<DataObject> clipboardDataUpdater)
        {
            if (imageSource == null)
            {
                throw new ArgumentNullException("imageSource");
            }

            Clipboard.Clear();
            var data = new DataObject();

            SetImage(imageSource, data);
            if (clipboardDataUpdater != null)
            {
                clipboardDataUpdater(data);
            }
            Clipboard.SetDataObject(data, true);
        }

        /// <summary>
        /// Only fills the DataObject and never touches the clipboard, so callers decide when to
        /// publish. The order is PNG, then DIB, then the BitmapSource under the Bitmap format.
        /// </summary>
        public static void SetImage(BitmapSource imageSource, DataObject data)
        {
            SetImageAsPng(imageSource, data);
            SetImageAsDib(imageSource, data);
            data.SetData(DataFormats.Bitmap, imageSource);
        }

        public static void SetImageAsDib(BitmapSource imageSource, DataObject data)
        {
            MemoryStream dibStream = DibHelper.Write(imageSource);
            // autoConvert is false, so the stream is offered only under the exact Dib format name.
            data.SetData(DataFormats.Dib, dibStream, false);
        }

        public static void SetImageAsPng(BitmapSource imageSource, DataObject data)
        {
            MemoryStream pngStream = ToPngStream(imageSource);
            data.SetData(PngDataFormat, pngStream, false);
        }

        /// <summary>
        /// Clipboard.SetText can throw, for example while another process holds the clipboard open,
        /// so up to ten attempts are made 100 ms apart. After the tenth failure the method returns
        /// without error and the text is simply not set.
        /// </summary>
        public static async Task SetTextSafe(string text)
        {
            for(int i = 0; i < 10; i++)
            {
                try
                {
                    Clipboard.SetText(text);
                    return;
                }
                catch
                {
                }

                // Reached only after a failed attempt; the tenth failure still waits once before
                // the loop ends, so the worst case is about one second.
                await Task.Delay(100);
            }
        }

        /// <summary>
        /// Files are tried in drop-list order; a path that BitmapImage rejects is skipped, and
        /// false is returned only when none load.
        /// </summary>
        private static bool TryGetFromFile(out ImageSource source)
        {
            if (Clipboard.ContainsFileDropList())
            {
                string[] files = null;
                try
                {
                    var filesData = Clipboard.GetFileDropList();
                    if (filesData != null && filesData.Count > 0)
                    {
                        files = new string[filesData.Count];
                        // The copy happens inside the try, so a failure while reading the list
                        // leaves files null and the method falls through to false.
                        filesData.CopyTo(files, 0);
                    }
                }
                catch
                {
                    files = null;
                }

                if (files != null)
                {
                    foreach (var file in files)
                    {
                        try
                        {
                            source = new BitmapImage(new Uri(file));
                            return true;
                        }
                        catch
                        {
                        }
                    }
                }
            }

            source = null;
            return false;
        }

        private static bool TryGetBestFormatImage(out ImageSource source)
        {
            var retrievedData = Clipboard.GetDataObject();
            if(retrievedData != null)
            {
                // Short-circuiting stops at the first format that produces an image; each failed
                // attempt has already set source to null, so the out value is well defined either
                // way.
                return TryGetPngImage(retrievedData, out source)
                    || TryGetDibImage(retrievedData, out source)
                    || TryGetInteropBitmapImage(typeof(BitmapSource).FullName, retrievedData, out source) 
                    || TryGetInteropBitmapImage(DataFormats.Bitmap, retrievedData, out source);
            }

            source = null;
            return false;
        }

        private static bool TryGetPngImage(IDataObject retrievedData, out ImageSource source)
        {
            try
            {
                if (retrievedData.GetDataPresent(PngDataFormat))
                {
                    // The using disposes the stream after decoding. CacheOption.OnLoad makes
                    // EndInit read all pixels at once, so the image no longer needs the stream,
                    // and Freeze makes it immutable so it can be shared across threads.
                    using (var pngStream = retrievedData.GetData(PngDataFormat) as MemoryStream)
                    {
                        if (pngStream != null)
                        {
                            var image = new BitmapImage();
                            image.BeginInit();
                            image.StreamSource = pngStream;
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.EndInit();
                            image.Freeze();

                            source = image;
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            source = null;
            return false;
        }

        private static bool TryGetDibImage(IDataObject retrievedData, out ImageSource source)
        {
            try
            {
                if (retrievedData.GetDataPresent(DataFormats.Dib))
                {
                    var stream = retrievedData.GetData(DataFormats.Dib) as Stream;
                    if (stream != null)
                    {
                        // Dib clipboard data has no file header; DibHelper.Read adds one before
                        // decoding.
                        source = DibHelper.Read(stream);
                        return true;
                    }
                }
            }
            catch
            {
            }

            source = null;
            return false;
        }

        private static bool TryGetInteropBitmapImage(string format, IDataObject retrievedData, out ImageSource source)
        {
            try
            {
                // Any other type under this format, or an exception from GetData, counts as no
                // image.
                var interopBitmap = retrievedData.GetData(format) as InteropBitmap;
                if (interopBitmap != null)
                {
                    // The caller gets a clone rather than the object held by the data object.
                    source = interopBitmap.Clone();
                    return true;
                }
            }
            catch
            {
            }

            source = null;
            return false;
        }

        /// <summary>
        /// The returned stream is left positioned at its end, not rewound.
        /// </summary>
        private static MemoryStream ToPngStream(BitmapSource imageSource)
        {
            var pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(imageSource));

            var pngStream = new MemoryStream();
            pngEncoder.Save(pngStream);

            return pngStream;
        }
    }
}
