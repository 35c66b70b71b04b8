/*
 * Registers and removes a file association under HKEY_CLASSES_ROOT, then notifies the shell.
 * AddAssociate points the extension's default value at a program key whose description, icon, and
 * open and edit commands all use the given executable. RemoveAssociate deletes that key's Shell
 * verbs and the extension key, and IsAdministrator reports whether the current identity is in the
 * Administrators role.
 */
using System;
using System.IO.Compression;
using Microsoft.Win32;
using Velnetro.Components.Win32.Shlwapi;
using Velnetro.Components.Win32;
using System.Security.Principal;

namespace Velnetro.Components.Common
{
	public static class FileExeAssociationHelper
	{
		private const string Win32ShellRegistry = "Shell"; 

		public static string GetAssociatedExe(string fileExtension)
		{
			return Utils.FileExtentionInfo(AssocStr.Executable, fileExtension);
		}

		public static bool IsAdministrator()
		{
			using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
			{
				WindowsPrincipal principal = new WindowsPrincipal(identity);
				return principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
		}

		public static void AddAssociate(string extension, string exePath, string appKey, string fileExtensionDesc)
		{
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(extension))
			{
				key.SetValue(string.Empty, appKey);
			}

			using (var key = Registry.ClassesRoot.CreateSubKey(appKey))
			{
				key.SetValue(string.Empty, fileExtensionDesc);
				using (var defaultIcon = key.CreateSubKey("DefaultIcon"))
				{
					// ",0" selects the first icon resource inside the executable.
					defaultIcon.SetValue("", "\"" + exePath + "\",0");
				}

				using (RegistryKey subKey = key.CreateSubKey(FileExeAssociationHelper.Win32ShellRegistry))
				{
					using (RegistryKey verb = subKey.CreateSubKey("edit"))
					using (RegistryKey command = verb.CreateSubKey("command"))
					{
						// The shell replaces "%1" with the file's path; both paths are quoted so
						// spaces survive.
						command.SetValue("", "\"" + exePath + "\" \"%1\"");
					}

					using (RegistryKey verb = subKey.CreateSubKey("open"))
					using (RegistryKey command = verb.CreateSubKey("command"))
					{
						command.SetValue("", "\"" + exePath + "\" \"%1\"");
					}
				}
			}

			ShellChangeNotify();
		}

		public static void RemoveAssociate(string extension, string appKey)
		{
			var key = Registry.ClassesRoot.OpenSubKey(appKey, true);
			if (key != null)
			{
				using (key)
				{
					// Only the Shell subtree is removed, and a missing one is ignored; the program
					// key keeps its description and DefaultIcon.
					key.DeleteSubKeyTree(FileExeAssociationHelper.Win32ShellRegistry, false);
				}
			}

			// This overload throws if the extension key does not exist.
			Registry.ClassesRoot.DeleteSubKeyTree(extension);

			ShellChangeNotify();
		}

		private static void ShellChangeNotify()
		{
			// ASSOCCHANGED tells the shell that associations changed so it refreshes icons and
			// open commands.
			Shell32.SHChangeNotify(SHCNE.ASSOCCHANGED, 0, IntPtr.Zero, IntPtr.Zero);
		}
	}
}
