/*
 * Round-trips a file association through the real registry. AddAssociate makes the extension key
 * name the app key, writes the app's DefaultIcon, and writes an open command that quotes the
 * program with %1, which GetSystemExecutableList then reports. RemoveAssociate deletes the
 * extension key and the app's Shell key but keeps the app key and its description. The finally
 * block deletes both trees and the temporary program whatever the outcome.
 */
using System.IO;
using Microsoft.Win32;
using Velnetro.Components.Common;
using Velnetro.Components.FileAssociations.Service;
using Xunit;

namespace Velnetro.Tests
{
    public class FileExeAssociationHelperTests
    {
        [Fact]
        public void AddAssociate_registers_the_program_and_RemoveAssociate_takes_it_back()
        {
            const string extension = ".velnetroassoctest";
            const string appKey = "Velnetro.AssocTest";
            // GetTempFileName creates an empty file, so the program exists on disk, which
            // GetSystemExecutableList needs before it lists it.
            var program = Path.GetTempFileName();
            try
            {
                // Writing HKEY_CLASSES_ROOT needs the rights that IsAdministrator tells of.
                Assert.True(FileExeAssociationHelper.IsAdministrator());
                Assert.Null(FileExeAssociationHelper.GetAssociatedExe(extension));

                FileExeAssociationHelper.AddAssociate(extension, program, appKey, "Velnetro test file");

                Assert.Equal(appKey, Registry.ClassesRoot.OpenSubKey(extension).GetValue(null));
                Assert.Equal($"\"{program}\",0", Registry.ClassesRoot.OpenSubKey(appKey + "\\DefaultIcon").GetValue(null));
                Assert.Equal(new[] { $"\"{program}\" \"%1\"" }, SystemInfoFileService.GetSystemExecutableList(extension));

                FileExeAssociationHelper.RemoveAssociate(extension, appKey);

                Assert.Null(Registry.ClassesRoot.OpenSubKey(extension));
                Assert.Null(Registry.ClassesRoot.OpenSubKey(appKey + "\\Shell"));
                Assert.Equal("Velnetro test file", Registry.ClassesRoot.OpenSubKey(appKey).GetValue(null));
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree(extension, false);
                Registry.ClassesRoot.DeleteSubKeyTree(appKey, false);
                File.Delete(program);
            }
        }
    }
}
