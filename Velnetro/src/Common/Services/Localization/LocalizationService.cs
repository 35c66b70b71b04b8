using System;
using System.Collections.Generic;

namespace Velnetro.Common.Services.Localization
{
    public static class LocalizationService
    {
        /// <summary>
        /// English is the language whose strings are shipped.
        /// </summary>
        private const string Language = "en";

        private static readonly Dictionary<Type, Func<string, IStringsProvider>> Sources =
            new Dictionary<Type, Func<string, IStringsProvider>>();

        /// <summary>
        /// Registers the factory that makes the provider of a type's strings for a language id.
        /// </summary>
        public static void SetDefaultSource(Type type, Func<string, IStringsProvider> source)
        {
            lock (Sources)
            {
                Sources[type] = source;
            }
        }

        public static IStringsProvider GetActual(Type type)
        {
            lock (Sources)
            {
                return Sources[type](Language);
            }
        }
    }
}
