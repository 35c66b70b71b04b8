/*
 * Tests Dialog, which maps file extensions to configured programs and starts them, against real
 * files in a fresh temporary folder that Dispose deletes. FirstConfigured builds an association in
 * CallFirstConfigured mode, so the first listed command is used. The cases cover starting a
 * process, matching extensions without regard to case, merging updates, placeholder substitution,
 * folders and extensionless files, and the AutoAddAssociation switch. The programs run are /bin/sh
 * and Unix paths, so a Unix-like host is expected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Velnetro.Components.FileAssociations;
using Velnetro.Components.FileAssociations.Model;
using Xunit;

namespace Velnetro.Tests
{
    public class DialogTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder; the "N"
        /// format gives 32 hex digits without dashes.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string CreateFile(string name, string text = "")
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// A null programs array gives a null list, which the merge test uses to mean that no new
        /// list is given.
        /// </summary>
        private static FileAssociation FirstConfigured(string extension, params string[] programs)
        {
            return new FileAssociation
            {
                Extension = extension,
                CallMode = CallMode.CallFirstConfigured,
                ExecutableList = programs == null ? null : new List<string>(programs)
            };
        }

        [Fact]
        public void OpenFile_starts_the_first_configured_program_with_the_file()
        {
            var script = CreateFile("exit.sh", "exit 7");
            var dialog = new Dialog();
            // %1 becomes the quoted script path, so sh runs the script and its exit code 7 comes
            // back through the process.
            dialog.AddOrUpdate(FirstConfigured(".sh", "/bin/sh \"%1\""));

            using (var process = dialog.OpenFile(script))
            {
                process.WaitForExit();
                Assert.Equal(7, process.ExitCode);
            }
        }

        [Fact]
        public void OpenFileWith_fills_the_callers_start_info()
        {
            var script = CreateFile("echo.sh", "echo opened");
            var dialog = new Dialog();
            dialog.AddOrUpdate(FirstConfigured(".sh", "/bin/sh"));
            // Redirecting output needs UseShellExecute false; the output is read before waiting so
            // that a full pipe cannot stall the child.
            var startInfo = new ProcessStartInfo { UseShellExecute = false, RedirectStandardOutput = true };

            using (var process = dialog.OpenFileWith(script, startInfo))
            {
                Assert.Equal("opened", process.StandardOutput.ReadToEnd().Trim());
                process.WaitForExit();
            }

            // The command has no placeholder, so the quoted file path becomes the whole argument
            // string, and the caller's start info is filled in place.
            Assert.Equal("/bin/sh", startInfo.FileName);
            Assert.Equal($"\"{script}\"", startInfo.Arguments);
        }

        [Fact]
        public void Associations_are_found_by_extension_without_regard_to_case()
        {
            var file = CreateFile("a.TXT");
            var dialog = new Dialog();
            // ".Txt" updates the ".txt" entry because keys ignore case, so "second", listed first,
            // is chosen for a.TXT.
            dialog.AddOrUpdate(FirstConfigured(".txt", "/usr/bin/first"));
            dialog.AddOrUpdate(FirstConfigured(".Txt", "/usr/bin/second", "/usr/bin/first"));

            Assert.Equal("/usr/bin/second", dialog.GetExecutableArgs(file).Exe);
        }

        [Fact]
        public void Merge_keeps_the_current_entry_and_takes_a_new_list_only_when_given_one()
        {
            var file = CreateFile("a.txt");
            var dialog = new Dialog();
            dialog.AddOrUpdate(FirstConfigured(".txt", "/usr/bin/first"));

            // No list and another call mode: the list and the call mode stay.
            dialog.AddOrUpdate(".TXT");
            Assert.Equal("/usr/bin/first", dialog.GetExecutableArgs(file).Exe);
            dialog.AddOrUpdate(new[] { FirstConfigured(".txt", null) });
            Assert.Equal("/usr/bin/first", dialog.GetExecutableArgs(file).Exe);

            // A new list replaces the current one.
            dialog.AddOrUpdate(new[] { FirstConfigured(".txt", "/usr/bin/second") });
            Assert.Equal("/usr/bin/second", dialog.GetExecutableArgs(file).Exe);

            // The factory receives the current and the added entries, and its result replaces the
            // entry outright.
            dialog.AddOrUpdate(new[] { ".txt" }, updateValueFactory: (current, added) => FirstConfigured(".txt", "/usr/bin/third"));
            Assert.Equal("/usr/bin/third", dialog.GetExecutableArgs(file).Exe);
        }

        [Fact]
        public void AddOrUpdate_refuses_null_and_blank_extensions()
        {
            var dialog = new Dialog();
            // The casts choose among the AddOrUpdate overloads; a blank extension is refused just
            // as null is.
            Assert.Throws<ArgumentNullException>(() => dialog.AddOrUpdate((FileAssociation)null));
            Assert.Throws<ArgumentNullException>(() => dialog.AddOrUpdate(" "));
            Assert.Throws<ArgumentNullException>(() => dialog.AddOrUpdate((IEnumerable<string>)null));
        }

        /// <summary>
        /// A quoted %1 keeps its quotes around the path, %* and %l take the path unquoted, and a
        /// bare program gets the path quoted, which matters for "a b.txt".
        /// </summary>
        [Theory]
        [InlineData("/usr/bin/app -o \"%1\"", "-o \"{0}\"")]
        [InlineData("\"/usr/bin/app\" %*", "{0}")]
        [InlineData("/usr/bin/app %l", "{0}")]
        [InlineData("/usr/bin/app", "\"{0}\"")]
        public void GetExecutableArgs_puts_the_file_in_place_of_the_placeholder(string command, string args)
        {
            var file = CreateFile("a b.txt");
            var dialog = new Dialog();
            dialog.AddOrUpdate(FirstConfigured(".txt", command));

            var executableArgs = dialog.GetExecutableArgs(file);

            Assert.Equal("/usr/bin/app", executableArgs.Exe);
            Assert.Equal(string.Format(args, file), executableArgs.Args);
        }

        [Fact]
        public void GetExecutableArgs_runs_the_file_itself_for_a_percent_one_program()
        {
            var file = CreateFile("run.sh");
            var dialog = new Dialog();
            // When the command itself is the %1 placeholder, the file becomes the program and the
            // rest become its arguments.
            dialog.AddOrUpdate(FirstConfigured(".sh", "\"%1\" /quiet"));

            var executableArgs = dialog.GetExecutableArgs(file);

            Assert.Equal(file, executableArgs.Exe);
            Assert.Equal("/quiet", executableArgs.Args);
        }

        [Fact]
        public void Folders_and_files_without_extension_have_their_own_entries()
        {
            var file = CreateFile("readme");
            var dialog = new Dialog();
            // The empty extension stands for folders and "." for files that have no extension.
            dialog.AddOrUpdate(FirstConfigured("", "/usr/bin/browse"));
            dialog.AddOrUpdate(FirstConfigured(".", "/usr/bin/view"));

            Assert.Equal("/usr/bin/browse", dialog.GetExecutableArgs(_folder).Exe);
            Assert.Equal("/usr/bin/view", dialog.GetExecutableArgs(file).Exe);
        }

        [Fact]
        public void Missing_paths_and_unknown_extensions_without_auto_add_throw()
        {
            var dialog = new Dialog { AutoAddAssociation = false };
            dialog.AddOrUpdate(FirstConfigured(".txt", "/usr/bin/app"));

            // A path that does not exist throws even though .txt has an entry.
            Assert.Throws<InvalidOperationException>(() => dialog.GetExecutableArgs(Path.Combine(_folder, "missing.txt")));
            // With AutoAddAssociation off, .doc has no entry, so opening it throws instead of
            // asking the user.
            Assert.Throws<InvalidOperationException>(() => dialog.OpenFile(CreateFile("a.doc")));
        }

        [Fact]
        public void Unknown_extensions_are_added_to_ask_the_user()
        {
            var dialog = new Dialog();
            // Asking opens a WPF window, which Mono lacks; the entry is added before it opens.
            Record.Exception(() => dialog.OpenFile(CreateFile("a.doc")));
            Record.Exception(() => dialog.OpenFile(CreateFile("readme")));

            foreach (var extension in new[] { ".DOC", "." })
            {
                FileAssociation added = null;
                // The factory sees the entry as it stands, so capturing current shows what was
                // added; "readme" is filed under ".", and ".DOC" finds the a.doc entry without
                // regard to case.
                dialog.AddOrUpdate(extension, updateValueFactory: (current, incoming) => added = current);
                Assert.Equal(CallMode.AlwaysAsk, added?.CallMode);
            }
        }
    }
}
