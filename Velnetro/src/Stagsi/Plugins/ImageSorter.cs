/*
 * Types for sorting plugins: each image exposes its path, row id, thumbnail and a generated
 * stream, and a sorter provides a title, a generator delegate and a parallel-generation switch.
 */
using System;
using System.Windows.Media.Imaging;

namespace Velnetro.Stagsi.Plugins
{
    public interface IImageSortingV1
    {
        string FilePath { get; set; }
        int RowId { get; set; }
        BitmapSource Thumbnail { get; set; }
        System.IO.Stream Generated { get; set; }
    }

    public interface IImageSorterV1
    {
        string Title { get; set; }
        Action<IImageSortingV1> Generator { get; set; }
        bool ParallelGeneration { get; set; }
    }
}
