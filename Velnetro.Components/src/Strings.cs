/*
 * Exposes the component library's localized strings as static properties grouped by nested class.
 * The static constructor registers CreateEmbeddedProvider as this type's default source with
 * LocalizationService and then takes the current provider as Root. Each nested class makes a child
 * of Root named after itself, and each property reads the key of its own name, so Buttons.OK reads
 * "Buttons.OK".
 */
using Velnetro.Common.Services.Localization;
using Velnetro.Components.Common;

namespace Velnetro.Components
{
    public static class Strings
    {
        private static readonly IStringsProvider Root;

        static Strings()
        {
            LocalizationService.SetDefaultSource(typeof(Strings), CreateEmbeddedProvider);
            Root = LocalizationService.GetActual(typeof(Strings));
        }

        /// <summary>
        /// Each language reads its strings from a XAML dictionary embedded in this assembly, under
        /// Themes/Localized/&lt;langId&gt;/Strings.xaml.
        /// </summary>
        public static IStringsProvider CreateEmbeddedProvider(string langId) => new XamlStringsProvider(
            $"pack://application:,,,/{typeof(Strings).Assembly.GetName().Name};component/Themes/Localized/{langId}/Strings.xaml");

        public static class Buttons
        {
            /// <summary>
            /// Reading Root here runs Strings' static constructor first, so Root is set before
            /// Child is called.
            /// </summary>
            private static readonly IStringsProvider Class = Root.Child(typeof(Buttons));

            public static string OK => Class.Get();
            public static string Cancel => Class.Get();
            public static string Yes => Class.Get();
            public static string No => Class.Get();
        }

        public static class Common
        {
            private static readonly IStringsProvider Class = Root.Child(typeof(Common));

            public static string UnsupportedButtons => Class.Get();
            public static string InvalidButtonsDefaultResult => Class.Get();
        }
    }
}
