using System;
using System.Collections.Generic;
using System.IO;
using Velnetro.Components.FileAssociations;
using Velnetro.Components.FileAssociations.Model;
using Velnetro.Stags.Images.Helpers;

namespace OpenWith
{
    /// <summary>
    /// Prints the image format of a file, opens the file with the given program through a
    /// file-associations Dialog and prints the program's exit code.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: OpenWith.exe FILE PROGRAM");
                return 2;
            }

            string file = args[0], program = args[1];
            using (var stream = File.OpenRead(file))
            {
                Console.WriteLine($"format: {FileMagic.Check(stream) ?? "unknown"}");
            }

            var dialog = new Dialog();
            dialog.AddOrUpdate(new FileAssociation
            {
                Extension = Path.GetExtension(file),
                CallMode = CallMode.CallFirstConfigured,
                ExecutableList = new List<string> { program }
            });

            using (var process = dialog.OpenFile(file))
            {
                process.WaitForExit();
                Console.WriteLine($"exit code: {process.ExitCode}");
            }

            return 0;
        }
    }
}
