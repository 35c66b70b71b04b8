/*
 * Tests FileMagic, which names an image format from a stream's leading bytes and fills an
 * IImageLoadingV1 with only the values that its QueryOnly flags ask for. Check returns null for an
 * unknown signature, for input shorter than a signature, for an empty stream and for a null
 * stream. It reads from the start of the stream and leaves the stream's position as it found it.
 */
using System.IO;
using Velnetro.Stagsi.Plugins;
using Velnetro.Stags.Images.Helpers;
using Xunit;

namespace Velnetro.Tests
{
    public class FileMagicTests
    {
        [Theory]
        [InlineData(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00 }, "png")]
        [InlineData(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 }, "jpg")]
        [InlineData(new byte[] { 0x42, 0x4D }, "bmp")]
        [InlineData(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 }, "gif")]
        [InlineData(new byte[] { 0x38, 0x42, 0x50, 0x53 }, "psd")]
        [InlineData(new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D }, null)]
        // Shorter than the PNG signature, whose first bytes it holds.
        [InlineData(new byte[] { 0x89, 0x50, 0x4E }, null)]
        [InlineData(new byte[0], null)]
        public void Check_names_the_format_of_the_leading_bytes(byte[] bytes, string format)
        {
            Assert.Equal(format, FileMagic.Check(new MemoryStream(bytes)));
        }

        [Fact]
        public void Check_takes_a_null_stream_and_keeps_the_position()
        {
            Assert.Null(FileMagic.Check(null));

            // Position 4 lies past the start of the signature, so a "gif" result shows that Check
            // reads from offset 0, and the next assert shows that it restores 4.
            var stream = new MemoryStream(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 }) { Position = 4 };
            Assert.Equal("gif", FileMagic.Check(stream));
            Assert.Equal(4, stream.Position);
        }

        [Theory]
        [InlineData((QueryOnlyEnum)0, 0, 0, "png")]
        [InlineData(QueryOnlyEnum.Width, 640, 0, null)]
        [InlineData(QueryOnlyEnum.Height, 0, 480, null)]
        [InlineData(QueryOnlyEnum.Format, 0, 0, "png")]
        [InlineData(QueryOnlyEnum.Width | QueryOnlyEnum.Format, 640, 0, "png")]
        public void FillOutValues_fills_what_QueryOnly_asks_for(QueryOnlyEnum queryOnly, double width, double height, string format)
        {
            var parameters = new ImageLoading { QueryOnly = queryOnly };

            // 640, 480 and "png" are offered each time; the flags decide which of them reach
            // parameters.
            FileMagic.FillOutValues(parameters, 640, 480, "png");

            Assert.Equal(width, parameters.Width);
            Assert.Equal(height, parameters.Height);
            Assert.Equal(format, parameters.Format);
        }

        /// <summary>
        /// The host program hands the plug-in its own IImageLoadingV1.
        /// </summary>
        private class ImageLoading : IImageLoadingV1
        {
            public double Width { get; set; }
            public double Height { get; set; }
            public bool IsAnimated { get; set; }
            public string Format { get; set; }
            public string FilePath { get; set; }
            public QueryOnlyEnum QueryOnly { get; set; }
        }
    }
}
