/*
 * Exposes localized UI text as static properties grouped into nested classes. The static
 * constructor registers CreateEmbeddedProvider as the default source for this type, then stores
 * the active provider in Root. Every nested class's field initializer reads Root, so it runs only
 * after that registration. Each nested class takes a child provider keyed by its own type, and its
 * properties read through that provider on every access instead of caching.
 */
using Velnetro.Common.Services.Localization;
using Velnetro.Components.Common;
using System.Reflection;

namespace Velnetro.Components.FileAssociations
{
    public static class Strings
    {
        /// <summary>
        /// Set once in the static constructor; it is the parent of every nested class provider.
        /// </summary>
        private static readonly IStringsProvider Root;

        static Strings()
        {
            // Registration comes first so that GetActual runs with the embedded source already
            // known.
            LocalizationService.SetDefaultSource(typeof(Strings), CreateEmbeddedProvider);
            Root = LocalizationService.GetActual(typeof(Strings));
        }

        /// <summary>
        /// Builds a WPF pack URI to a resource dictionary compiled into this assembly, with one
        /// folder per language; for example, a langId of de points to
        /// component/Themes/Localized/de/Strings.xaml.
        /// </summary>
        public static IStringsProvider CreateEmbeddedProvider(string langId) => new XamlStringsProvider(
            $"pack://application:,,,/{typeof(Strings).Assembly.GetName().Name};component/Themes/Localized/{langId}/Strings.xaml");

        public static class HelperApplicationWindow
        {
            /// <summary>
            /// Inside this nested class the name resolves to the class itself, not to the view of
            /// the same name, so the child key is Strings.HelperApplicationWindow; the other nested
            /// classes work the same way.
            /// </summary>
            private static readonly IStringsProvider Class = Root.Child(typeof(HelperApplicationWindow));

            public static string EditSettings => Class.Get();
            public static string AddProgram => Class.Get();
        }

        public static class EditAssociationViewModel
        {
            private static readonly IStringsProvider Class = Root.Child(typeof(EditAssociationViewModel));

            public static string BrowseTitle => Class.Get();
            public static string BrowseFilesFilter => Class.Get();

            public static string ResetQuestionTitle => Class.Get();

            public static string ResetQuestion => Class.Get();
        }

        public static class Commands
        {
            private static readonly IStringsProvider Class = Root.Child(typeof(Commands));

            public static string Edit  => Class.Get();
            public static string Reset  => Class.Get();
            public static string MakeFirst  => Class.Get();
            public static string MakeLast  => Class.Get();
            public static string MakeUp  => Class.Get();
            public static string MakeDown  => Class.Get();
            public static string Delete  => Class.Get();            
        }

        public static class EditDialogControl
        {
            private static readonly IStringsProvider Class = Root.Child(typeof(EditDialogControl));

            public static string Title => Class.Get();
            public static string ExtensionColumn => Class.Get();
            public static string TypeFileColumn => Class.Get();
            public static string ActionColumn => Class.Get();
            public static string ProgramColumn => Class.Get();
        }

        public static class CallMode
        {
            private static readonly IStringsProvider Class = Root.Child(typeof(CallMode));

            public static string CallSystemDefault => Class.Get();
            public static string AlwaysAsk => Class.Get();
            public static string CallFirstConfigured => Class.Get();            
        }

        public static class FileAssociationViewModel
        {
            private static readonly IStringsProvider Class = Root.Child(typeof(FileAssociationViewModel));

            public static string NoneConfigured => Class.Get();
            /// <summary>
            /// The only entry that takes a value: it formats the localized text with the count
            /// instead of returning it as is.
            /// </summary>
            public static string Configured(int count) => Class.Format(count);
        }

        public static class Common
        {
            /// <summary>
            /// Here typeof(Common) is this nested class, not the imported namespace of the same
            /// name.
            /// </summary>
            private static readonly IStringsProvider Class = Root.Child(typeof(Common));

            public static string ExecuteItself => Class.Get();
            
            public static string AppNotFound => Class.Get();
        }
    }
}
