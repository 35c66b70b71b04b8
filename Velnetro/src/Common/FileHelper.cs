using System;

namespace Velnetro.Common
{
    public static class FileHelper
    {
        /// <summary>
        /// Compares two extensions without regard to case, so ".txt" equals ".TXT". "" stands for
        /// a folder and "." for a file with no extension.
        /// </summary>
        public static bool ExtensionsAreEqual(string extension1, string extension2)
        {
            return string.Equals(extension1, extension2, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
