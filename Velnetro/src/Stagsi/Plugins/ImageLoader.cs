/*
 * Types shared with image-loader plugins: a flag set choosing which properties a query fills in,
 * the parameters for each image, and a descriptor of the file extensions a loader handles.
 */
using System;

namespace Velnetro.Stagsi.Plugins
{
    [Flags]
    public enum QueryOnlyEnum
    {
        Width = 1,
        Height = 2,
        Format = 4
    }

    public interface IImageLoadingV1
    {
        double Width { get; set; }
        double Height { get; set; }
        bool IsAnimated { get; set; }
        string Format { get; set; }
        string FilePath { get; set; }
        QueryOnlyEnum QueryOnly { get; set; }
    }

    public class ImageLoaderV1
    {
        public string[] FileExtensions;
    }
}
