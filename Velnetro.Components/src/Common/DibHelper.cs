/*
 * Converts between WPF bitmaps and the headerless DIB layout used by the clipboard's Dib format.
 * Read takes the info header from the start of the bytes, builds the 14-byte BITMAPFILEHEADER that
 * a .bmp file needs in front of them, and lets BitmapFrame decode the result. Write converts the
 * source to Bgra32, copies it through a GDI+ bitmap flipped so that rows run bottom-up, and writes
 * a 40-byte info header, three colour masks and the pixel rows, with no file header.
 * BinaryStructConverter moves these header structs to and from raw bytes through unmanaged memory.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BitmapFrame = System.Windows.Media.Imaging.BitmapFrame;

namespace Velnetro.Components.Common
{
    public static class DibHelper
    {
        /// <summary>
        /// Pack 2 keeps the struct at 14 bytes (2+4+2+2+4); default packing would align bfSize to
        /// offset 4 and make it 16, which would break the .bmp layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct BITMAPFILEHEADER
        {
            /// <summary>
            /// Stored little-endian, this value produces the two signature bytes 'B' then 'M'.
            /// </summary>
            public static readonly short BM = 0x4D42;

            public short bfType;
            public int bfSize;
            public short bfReserved1;
            public short bfReserved2;
            public int bfOffBits;
        }

        /// <summary>
        /// Marshals to 40 bytes with default layout; Write puts this size into biSize.
        /// </summary>
        private struct BITMAPINFOHEADER
        {
            public Int32 biSize;
            public Int32 biWidth;
            public Int32 biHeight;
            public Int16 biPlanes;
            public Int16 biBitCount;
            public Int32 biCompression;
            public Int32 biSizeImage;
            public Int32 biXPelsPerMeter;
            public Int32 biYPelsPerMeter;
            public Int32 biClrUsed;
            public Int32 biClrImportant;
        }

        /// <summary>
        /// Four bytes in blue, green, red, reserved order. Write uses it for the bitfield masks:
        /// rgbRed = 0xff gives the bytes 00 00 FF 00, which read as a little-endian DWORD are
        /// 0x00FF0000.
        /// </summary>
        private struct RGBQUAD
        {
            public byte rgbBlue;
            public byte rgbGreen;
            public byte rgbRed;
            public byte rgbReserved;
        }

        /// <summary>
        /// Expects the stream to hold a DIB that begins with its info header, as Dib clipboard data
        /// does, and reads Length bytes into memory.
        /// </summary>
        public static BitmapFrame Read(Stream stream)
        {
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);

            //info header
            BITMAPINFOHEADER infoheader = BinaryStructConverter.FromByteArray<BITMAPINFOHEADER>(bytes);

            // fill the bitmap info structure
            int fileHeaderSize = Marshal.SizeOf(typeof (BITMAPFILEHEADER));
            // biSize is used instead of the struct size, so longer header versions (for example
            // 124 bytes) still place the pixel offset correctly.
            int infoHeaderSize = infoheader.biSize;
            // For example, a header with biSize 40 and biSizeImage 20000 gives 14 + 40 + 20000 =
            // 20054.
            int fileSize = fileHeaderSize + infoheader.biSize + infoheader.biSizeImage;

            // For a header as produced by Write (40 bytes, compression 3, biClrUsed 0), the pixel
            // offset becomes 14 + 40 + 0 + 12 = 66.
            BITMAPFILEHEADER fileHeader = new BITMAPFILEHEADER
                                          {
                                              bfType = BITMAPFILEHEADER.BM,
                                              bfSize = fileSize,
                                              bfReserved1 = 0,
                                              bfReserved2 = 0,
                                              // A 40-byte header with bitfields (3) is followed by its three masks.
                                              bfOffBits = fileHeaderSize + infoHeaderSize + (infoheader.biClrUsed*4) + (infoheader.biCompression == 3 && infoHeaderSize == 40 ? 12 : 0)
                                          };

            byte[] fileHeaderBytes = BinaryStructConverter.ToByteArray<BITMAPFILEHEADER>(fileHeader);
            MemoryStream msDeviceIndependent = new MemoryStream();
            // The new file header goes first and the original bytes follow unchanged; the stream
            // is rewound so BitmapFrame decodes from the start.
            msDeviceIndependent.Write(fileHeaderBytes, 0, fileHeaderSize);
            msDeviceIndependent.Write(bytes, 0, bytes.Length);
            msDeviceIndependent.Seek(0, SeekOrigin.Begin);

            return BitmapFrame.Create(msDeviceIndependent);
        }

        /// <summary>
        /// Writes only the info header, the masks and the pixels, with no file header, which is the
        /// same layout that Read expects.
        /// </summary>
        public static void Write(BitmapSource source, Stream stream)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            var convertedBitmap = new FormatConvertedBitmap();
            convertedBitmap.BeginInit();
            convertedBitmap.Source = source;
            // Converting to Bgra32 lets GetBitmap copy four bytes per pixel straight into the
            // 32-bit GDI+ buffer.
            convertedBitmap.DestinationFormat = PixelFormats.Bgra32;
            convertedBitmap.EndInit();
            int width = source.PixelWidth;
            int height = source.PixelHeight;
            byte[] imageData;

            // create backing bitmap
            using (var backingBitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb))
            {
                // copy data from the source image
                using (var targetGraphics = System.Drawing.Graphics.FromImage(backingBitmap))
                using (var bitmap = GetBitmap(convertedBitmap))
                {
                    // The destination rectangle is the full backing bitmap, which has the same
                    // size as the source, so no scaling takes place.
                    targetGraphics.DrawImage(bitmap, new System.Drawing.Rectangle(0, 0, backingBitmap.Width, backingBitmap.Height));
                }

                // dib files are stored in row-inverse order
                backingBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

                // get image data

                // stride can be larger than required image width seen when converting large bitmaps to 32bit bgra
                // xpadding would be needed to compenstae for this order to rasterize correctly
                int stride;
                // biSizeImage below takes the full array length, so any row padding counted in the
                // stride is included in the declared size.
                imageData = GetImageData(backingBitmap, out stride);

                // stride = abs(width) + xpadding
            }

            // fill the bitmap info structure
            var bitmapInfoHeader = BinaryStructConverter.ToByteArray<BITMAPINFOHEADER>(
                new BITMAPINFOHEADER
                {
                    biSize = Marshal.SizeOf(typeof(BITMAPINFOHEADER)),
                    biWidth = width,
                    biHeight = height,
                    biPlanes = 1,
                    biBitCount = 32,
                    biCompression = 3,
                    biSizeImage = imageData.Length,
                    biXPelsPerMeter = 0,
                    biYPelsPerMeter = 0,
                    biClrUsed = 0,
                    biClrImportant = 0
                });

            // write header
            stream.Write(bitmapInfoHeader, 0, bitmapInfoHeader.Length);

            // biCompression 3 (bitfields) in the header means readers expect three DWORD masks in
            // red, green, blue order right after the 40-byte header. That is why Read adds 12
            // bytes to the pixel offset for such headers.
            byte[] redMask = BinaryStructConverter.ToByteArray<RGBQUAD>(new RGBQUAD
            {
                rgbRed = 0xff
            });
            stream.Write(redMask, 0, redMask.Length);

            byte[] greenMask = BinaryStructConverter.ToByteArray<RGBQUAD>(new RGBQUAD
            {
                rgbGreen = 0xff
            });
            stream.Write(greenMask, 0, greenMask.Length);

            byte[] blueMask = BinaryStructConverter.ToByteArray<RGBQUAD>(new RGBQUAD
            {
                rgbBlue = 0xff
            });
            stream.Write(blueMask, 0, blueMask.Length);

            // write image data
            // dib files are 'upside down', with scan lines stored in ascending order
            // from bottom to top
            stream.Write(imageData, 0, imageData.Length);
        }

        /// <summary>
        /// The returned stream is positioned at its end; ClipboardHelper stores it under the Dib
        /// format as it is.
        /// </summary>
        public static MemoryStream Write(BitmapSource source)
        {
            MemoryStream ms = new MemoryStream();
            Write(source, ms);
            return ms;
        }

        /// <summary>
        /// Creates a GDI+ bitmap of the source's size and copies the WPF pixels into its locked
        /// buffer using the GDI+ stride; Int32Rect.Empty selects the whole source. The caller owns
        /// and disposes the returned bitmap.
        /// </summary>
        private static System.Drawing.Bitmap GetBitmap(BitmapSource source)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(
              source.PixelWidth,
              source.PixelHeight,
              System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            System.Drawing.Imaging.BitmapData data = bmp.LockBits(
              new System.Drawing.Rectangle(System.Drawing.Point.Empty, bmp.Size),
              System.Drawing.Imaging.ImageLockMode.WriteOnly,
              System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            source.CopyPixels(
              Int32Rect.Empty,
              data.Scan0,
              data.Height * data.Stride,
              data.Stride);
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// Copies stride × height bytes from the locked buffer, so row padding, if any, is kept in
        /// the result; the lock is released before returning.
        /// </summary>
        private static byte[] GetImageData(System.Drawing.Bitmap sourceImage, out int stride)
        {
            System.Drawing.Imaging.BitmapData sourceData =
                         sourceImage.LockBits(new System.Drawing.Rectangle(0, 0, sourceImage.Width, sourceImage.Height),
                                              ImageLockMode.ReadOnly, sourceImage.PixelFormat);

            stride = sourceData.Stride;
            byte[] data = new byte[stride * sourceImage.Height];
            Marshal.Copy(sourceData.Scan0, data, 0, data.Length);
            sourceImage.UnlockBits(sourceData);

            return data;
        }

        private static class BinaryStructConverter
        {
            /// <summary>
            /// Reads only the first Marshal.SizeOf(T) bytes, so the array must be at least that
            /// long or Marshal.Copy throws. The unmanaged buffer is freed in the finally block even
            /// when marshaling fails.
            /// </summary>
            public static T FromByteArray<T>(byte[] bytes) where T : struct
            {
                IntPtr ptr = IntPtr.Zero;
                try
                {
                    int size = Marshal.SizeOf(typeof(T));
                    ptr = Marshal.AllocHGlobal(size);
                    Marshal.Copy(bytes, 0, ptr, size);
                    object obj = Marshal.PtrToStructure(ptr, typeof(T));
                    return (T)obj;
                }
                finally
                {
                    if (ptr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(ptr);
                    }
                }
            }

            /// <summary>
            /// Marshals the struct into unmanaged memory following its declared layout and copies
            /// it out: 14 bytes for BITMAPFILEHEADER, 40 for BITMAPINFOHEADER and 4 for RGBQUAD.
            /// </summary>
            public static byte[] ToByteArray<T>(T obj) where T : struct
            {
                IntPtr ptr = IntPtr.Zero;
                try
                {
                    int size = Marshal.SizeOf(typeof(T));
                    ptr = Marshal.AllocHGlobal(size);
                    Marshal.StructureToPtr(obj, ptr, true);
                    byte[] bytes = new byte[size];
                    Marshal.Copy(ptr, bytes, 0, size);
                    return bytes;
                }
                finally
                {
                    if (ptr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(ptr);
                    }
                }
            }
        }
    }
}
