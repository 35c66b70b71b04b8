/*
 * Host contract that lets a plugin register an image loader or an image sorter, each as a delegate
 * paired with its descriptor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace Velnetro.Stagsi.Plugins
{
    public interface IPluginService
    {
        void RegisterImageLoaderV1(Func<Stream, IImageLoadingV1, BitmapSource> renderFunc,
            ImageLoaderV1 pars);

        void RegisterImageSorterV1(Func<List<IImageSortingV1>, List<IImageSortingV1>> sort,
            IImageSorterV1 imageSorter);
    }
}
