using System;
using System.Runtime.CompilerServices;

namespace Velnetro.Common.Services.Localization
{
    /// <summary>
    /// Localized strings looked up by key; the key defaults to the calling member's name.
    /// </summary>
    public interface IStringsProvider
    {
        /// <summary>
        /// A provider for the strings of one type, keyed by that type's name.
        /// </summary>
        IStringsProvider Child(Type type);

        string Get([CallerMemberName] string key = null);

        /// <summary>
        /// The string found under the key, with the argument put in its place holder.
        /// </summary>
        string Format(object arg, [CallerMemberName] string key = null);
    }
}
