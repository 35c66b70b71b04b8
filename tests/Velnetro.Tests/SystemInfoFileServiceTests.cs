/*
 * Tests SystemInfoFileService, which splits registry command lines and reads the programs that
 * HKEY_CLASSES_ROOT registers for an extension. ExtractFilePath takes the leading path, quoted or
 * not, and RemoveFilePath takes the trimmed rest. ArePathEquals compares paths without regard to
 * case or quotes. GetSystemExecutableList follows the extension's class to its shell verbs and
 * lists each program that exists on disk once.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Velnetro.Components.FileAssociations.Service;
using Xunit;

namespace Velnetro.Tests
{
    public class SystemInfoFileServiceTests
    {
        /// <summary>
        /// A quoted path may hold spaces, outer blanks are trimmed, an unclosed quote makes the
        /// rest of the line the path, a quoted %1 counts as the path, and a blank line gives two
        /// empty strings.
        /// </summary>
        [Theory]
        [InlineData("\"/opt/my app/app\" -o \"%1\"", "/opt/my app/app", "-o \"%1\"")]
        [InlineData("  /usr/bin/app  %1 ", "/usr/bin/app", "%1")]
        [InlineData("/usr/bin/app", "/usr/bin/app", "")]
        [InlineData("\"/opt/my app/app", "/opt/my app/app", "")]
        [InlineData("\"%1\" %*", "%1", "%*")]
        [InlineData(" ", "", "")]
        public void A_command_line_splits_into_path_and_arguments(string command, string path, string arguments)
        {
            Assert.Equal(path, SystemInfoFileService.ExtractFilePath(command));
            Assert.Equal(arguments, SystemInfoFileService.RemoveFilePath(command));
        }

        [Fact]
        public void ArePathEquals_ignores_case_and_quotes()
        {
            Assert.True(SystemInfoFileService.ArePathEquals("/usr/bin/App", "/USR/BIN/app"));
            Assert.True(SystemInfoFileService.ArePathEquals("\"/usr/bin/app\"", "/usr/bin/app"));
            Assert.True(SystemInfoFileService.ArePathEquals("/usr/bin/app", "\"/usr/bin/app\""));
            Assert.False(SystemInfoFileService.ArePathEquals("/bin/sh", "/bin/cat"));
            Assert.False(SystemInfoFileService.ArePathEquals("/missing/a", "/missing/b"));
        }

        [Fact]
        public void GetSystemExecutableList_lists_the_programs_that_the_class_registers()
        {
            const string extension = ".velnetrolisttest";
            const string fileClass = "Velnetro.ListTest";
            var program = Path.GetTempFileName();
            try
            {
                // The extension key's default value names the class whose shell\<verb>\command
                // keys hold the programs.
                Registry.ClassesRoot.CreateSubKey(extension).SetValue(null, fileClass);
                using (var shell = Registry.ClassesRoot.CreateSubKey(fileClass + "\\shell"))
                {
                    shell.CreateSubKey("open\\command").SetValue(null, $"\"{program}\" \"%1\"");
                    // The same program under a second verb is listed once.
                    shell.CreateSubKey("print\\command").SetValue(null, $"\"{program}\" /p \"%1\"");
                    // A program that is not on disk is left out.
                    shell.CreateSubKey("edit\\command").SetValue(null, "/missing/editor \"%1\"");
                }

                // Only the open command is kept, since print repeats its program and edit's
                // program is not on disk; an unregistered extension gives an empty list rather
                // than null.
                Assert.Equal(new[] { $"\"{program}\" \"%1\"" }, SystemInfoFileService.GetSystemExecutableList(extension));
                Assert.Empty(SystemInfoFileService.GetSystemExecutableList(".velnetronothing"));
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree(extension, false);
                Registry.ClassesRoot.DeleteSubKeyTree(fileClass, false);
                File.Delete(program);
            }
        }
    }
}
