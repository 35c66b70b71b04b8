/*
 * Queries the Windows shell and registry for what a file type is associated with: icons, display
 * descriptions and the programs that can open it. LoadOpenWithList gathers ExeDescriptor entries
 * from several registry sources in a fixed order, and AddFileToProgramList drops entries with no
 * path and any whose path ArePathEquals already matches. ExtractFilePath and RemoveFilePath split
 * a registry command line into its executable and its arguments; the shell-verb readers use the
 * executable part to test that the file exists. The class keeps no state, so every call reads the
 * registry and file system afresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;
using Velnetro.Components.FileAssociations.Model;

namespace Velnetro.Components.FileAssociations.Service
{
    public static class SystemInfoFileService
    {
        #region Consts

        /// <summary>
        /// A command whose executable part is %1 runs the opened file itself; LoadOpenWithList and
        /// GetFileTypeDescription compare against this value.
        /// </summary>
        public const string ItselfPath = "%1";

        #endregion

        #region Methods

        /// <summary>
        /// Accepts the empty string or a dot-prefixed extension such as ".txt"; null, or a name
        /// without a leading dot such as "txt", returns null instead of an icon.
        /// </summary>
        public static ImageSource FindIconForExtension(string extension, bool large = false)
        {
            if (extension == null) { return null; }

            if (extension != string.Empty && !extension.StartsWith(".")) { return null; }

            using (Icon icon = GetFileIcon(extension, large))
            {
                return icon.ToImageSource();
            }
        }

        /// <summary>
        /// For a path that does not exist on disk, falls back to the large icon for its extension;
        /// otherwise extracts the icon associated with the file itself.
        /// </summary>
        public static ImageSource GetAssociatedIcon(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath)) { return null; }

            if (!File.Exists(fullPath)) { return FindIconForExtension(Path.GetExtension(fullPath), true); }

            using (Icon icon = Icon.ExtractAssociatedIcon(fullPath))
            {
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
        }

        /// <summary>
        /// Takes a full command line, extracts the executable and prefers its version-resource
        /// description, else its file name without extension. Example: "\"C:\\Tools\\ed.exe\" %1"
        /// gives the FileDescription of ed.exe, or "ed" when that is blank. A command whose
        /// executable is %1 gets the execute-itself text, and any other missing file gets the
        /// not-found text.
        /// </summary>
        public static string GetFileTypeDescription(string path)
        {
            string extractFilePath = ExtractFilePath(path);
            if (File.Exists(extractFilePath))
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(extractFilePath);

                return string.IsNullOrWhiteSpace(versionInfo.FileDescription) ? Path.GetFileNameWithoutExtension(extractFilePath) : versionInfo.FileDescription;
            }

            if (extractFilePath == ItselfPath) { return Strings.Common.ExecuteItself; }

            return Strings.Common.AppNotFound;
        }

        /// <summary>
        /// Returns only the command lines from LoadOpenWithList.
        /// </summary>
        public static string[] GetSystemExecutableList(string extension)
        {
            try
            {
                return LoadOpenWithList(extension).Select(exeDescriptor => exeDescriptor.ExePathWithArguments).ToArray();
            }
            catch
            {
                // Any exception during the registry scan ends up here, so callers must handle
                // null, meaning the scan failed, as well as an empty array, meaning nothing was
                // found.
                return null;
            }
        }

        /// <summary>
        ///     Check if the <paramref name="path1"/> == <paramref name="path2"/>
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <returns></returns>
        public static bool ArePathEquals(string path1, string path2)
        {
            //Case insensitive test
            if (string.Compare(path1, path2, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                string.Compare($"\"{path1}\"", path2, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                string.Compare(path1, $"\"{path2}\"", StringComparison.InvariantCultureIgnoreCase) == 0
            )
            {
                // Matches when the paths are equal ignoring case, or when exactly one side is
                // wrapped in double quotes, e.g. C:\a.exe and "C:\a.exe".
                return true;
            }

            //Try cover issue with long path on Windows 7
            string shortPath1 = Win32.Kernel32.Utils.GetShortPathName(path1);
            // The short form of path1 is compared with the raw path2, so a short spelling on one
            // side and a long spelling on the other still match.
            if (string.Compare(shortPath1, path2, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return true;
            }

            string shortPath2 = Win32.Kernel32.Utils.GetShortPathName(path2);
            // When no short form was obtained for either side, stop here; otherwise the final
            // comparison of two empty results would report unrelated paths as equal.
            if (string.IsNullOrEmpty(shortPath1) && string.IsNullOrEmpty(shortPath2))
            {
                return false;
            }

            // Mirror of the earlier check: raw path1 against the short form of path2.
            if (string.Compare(path1, shortPath2, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return true;
            }

            // Both sides reduced to short form, which catches two spellings that only agree once
            // shortened.
            if (string.Compare(shortPath1, shortPath2, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the executable part of a command line. If it starts with a quote, this is the
        /// text up to the closing quote; otherwise it is the text up to the first whitespace.
        /// Examples: "\"C:\\Program Files\\a.exe\" \"%1\"" gives C:\Program Files\a.exe, and
        /// "notepad.exe %1" gives notepad.exe. An unclosed opening quote takes the rest of the
        /// string, and a blank input gives empty.
        /// </summary>
        public static string ExtractFilePath(string fileLink)
        {
            // This guard protects the linkTrimed[0] read below, because after Trim a non-blank
            // string has at least one character.
            if (string.IsNullOrWhiteSpace(fileLink)) { return string.Empty; }

            string linkTrimed = fileLink.Trim();
            bool isPath = linkTrimed[0] == '"';
            StringBuilder sb = new StringBuilder();
            //Ignore the first character if it is a '"'
            for (int i = isPath ? 1 : 0; i < linkTrimed.Length; i++)
            {
                char c = linkTrimed[i];
                if (isPath)
                {
                    //Path ends by a second '"'
                    if (c == '"') { break; }

                    sb.Append(c);
                    continue;
                }

                //Path not intoduced by '"' then space char is used as endother
                if (char.IsWhiteSpace(c)) { break; }

                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Counterpart of ExtractFilePath: returns the trimmed arguments after the executable.
        /// Example: "\"C:\\a b\\x.exe\" /n %1" gives "/n %1". A lone "x.exe" or an unclosed quote
        /// gives empty.
        /// </summary>
        public static string RemoveFilePath(string fileLink)
        {
            if (string.IsNullOrWhiteSpace(fileLink)) { return string.Empty; }
            string linkTrimed = fileLink.Trim();
            bool isPath = linkTrimed[0] == '"';
            //Ignore the first character if it is a '"'
            for (int i = isPath ? 1 : 0; i < linkTrimed.Length; i++)
            {
                char c = linkTrimed[i];
                if (isPath)
                {
                    //Path ends by a second '"'
                    if (c != '"') { continue; }

                    // Here i is the closing quote, and GetSubstring starts after it.
                    return GetSubstring(linkTrimed, i).Trim();
                }

                //Path not intoduced by '"' then space char is used as endother
                if (!char.IsWhiteSpace(c)) { continue; }

                // Here i is the first whitespace after an unquoted executable; everything after it
                // is returned.
                return GetSubstring(linkTrimed, i).Trim();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the text after position index, or empty when index is the last position.
        /// Example: ("a b", 1) gives "b".
        /// </summary>
        private static string GetSubstring(string trimedFileLink, int index)
        {
            if (index < (trimedFileLink.Length - 1)) { return trimedFileLink.Substring(index + 1); }

            return string.Empty;
        }

        #endregion

        #region Tools

        /// <summary>
        /// Asks the shell for an icon through SHGetFileInfo and returns a copy the caller owns and
        /// must dispose; FindIconForExtension does so with a using block. For a non-empty name the
        /// use-file-attributes flag is set, so the shell goes by the name and the given attribute
        /// rather than by a real file. For the empty name that flag is left out.
        /// </summary>
        private static Icon GetFileIcon(string name, bool large = false, bool linkOverlay = false)
        {
            const uint shgfiIcon = 0x100;
            const uint shgfiUseFileAttributes = 0x10;
            const uint shgfiLinkOverlay = 0x8000;
            const uint shgfiSmallIcon = 0x1;
            const uint fileAttributeDirectory = 0x10;
            const uint fileAttributeNormal = 0x80;

            Win32.Shell32.ShFileInfo shif = new Win32.Shell32.ShFileInfo();
            // Flags are summed, and each constant is a distinct bit, so the sum equals a bitwise
            // OR. Example: a small icon for ".txt" gives 0x100 + 0x10 + 0x1 = 0x111.
            uint flags = shgfiIcon;
            if (name != string.Empty) { flags += shgfiUseFileAttributes; }

            if (linkOverlay) { flags += shgfiLinkOverlay; }

            if (!large) { flags += shgfiSmallIcon; }

            // The attribute passed is directory for the empty name and normal file otherwise.
            Win32.Shell32.SHGetFileInfo(name, name == string.Empty ? fileAttributeDirectory : fileAttributeNormal, ref shif, (uint)Marshal.SizeOf(shif), flags);

            // Copy (clone) the returned icon to a new object, thus allowing us to clean-up properly
            Icon icon = (Icon)Icon.FromHandle(shif.hIcon).Clone();
            Win32.User32.DestroyIcon(shif.hIcon); // Cleanup

            return icon;
        }

        /// <summary>
        /// Builds a WPF bitmap from the icon's handle over its full size; it must run before the
        /// Icon is disposed.
        /// </summary>
        private static ImageSource ToImageSource(this Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Sources are read in a fixed order, and AddFileToProgramList keeps the first entry per
        /// executable, so earlier sources win. The order is: the shell's registered executable, the
        /// extension's class and PerceivedType keys (direct and under SystemFileAssociations), then
        /// the user's UserChoice, OpenWithList, OpenWithProgids, and applications that list the
        /// extension under SupportedTypes. Registry and file errors propagate;
        /// GetSystemExecutableList and ResetExecutables catch them.
        /// </summary>
        internal static ExeDescriptor[] LoadOpenWithList(string extension)
        {
            List<ExeDescriptor> programs = new List<ExeDescriptor>();
            // fileType holds what Utils.FileExtentionInfo reports for AssocStr.Exefile; below it
            // is compared with ItselfPath and then tested as a file path.
            string fileType = Win32.Shlwapi.Utils.FileExtentionInfo(Win32.Shlwapi.AssocStr.Exefile, extension);

            //Hack to special case "ItselfPath"
            if (fileType == ItselfPath)
            {
                // ExePath is %1 itself, so this entry passes AddFileToProgramList's non-blank test
                // without naming a real file; its command line comes from the Command association
                // string.
                ExeDescriptor itSelf = new ExeDescriptor
                {
                    ExeName = Win32.Shlwapi.Utils.FileExtentionInfo(Win32.Shlwapi.AssocStr.Filedescription, extension),
                    ExePath = fileType,
                    ExePathWithArguments = Win32.Shlwapi.Utils.FileExtentionInfo(Win32.Shlwapi.AssocStr.Command, extension)
                };

                AddFileToProgramList(programs, itSelf);
            }

            //Extension handling
            if (!string.IsNullOrWhiteSpace(fileType))
            {
                // A registered executable is only used when it exists on disk. The bare "." maps
                // to the unknown class's verbs, the empty extension maps to the folder class's
                // verbs, and any other extension is resolved by the executable's file name.
                if (File.Exists(fileType))
                {
                    switch (extension)
                    {
                        case ".":
                            AddFileToProgramList(programs, GetCustomLink("unknown"));
                            break;

                        case "":
                            AddFileToProgramList(programs, GetCustomLink("folder"));
                            break;

                        default:
                            // Passes only the file name, e.g. C:\Tools\ed.exe becomes ed.exe,
                            // which GetApplicationFileLink looks up under Applications and App
                            // Paths.
                            AddFileToProgramList(programs, GetApplicationFileLink(Path.GetFileName(fileType)));
                            break;
                    }
                }
            }

            // The key's default value is the class the extension points to. Both it and
            // PerceivedType are tried as a root class key and under SystemFileAssociations. A
            // missing value gives null through ?., and LoadSystemFileAssociationsKey skips it.
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(extension))
            {
                if (key != null)
                {
                    string fileClass = key.GetValue(null)?.ToString();
                    LoadSystemFileAssociationsKey(programs, fileClass);
                    LoadSystemFileAssociationsKey(programs, fileClass, "SystemFileAssociations");
                    string perceivedType = key.GetValue("PerceivedType")?.ToString();
                    LoadSystemFileAssociationsKey(programs, perceivedType);
                    LoadSystemFileAssociationsKey(programs, perceivedType, "SystemFileAssociations");
                }
            }

            // Windows Vista and above
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey($@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\{extension}"))
            {
                // Everything in this block, including the OpenWithProgids and SupportedTypes
                // lookups, runs only when the current user has a FileExts key for the extension.
                if (key != null)
                {
                    using (RegistryKey userChoice = key.OpenSubKey("UserChoice"))
                    {
                        if (userChoice != null)
                        {
                            string prog = (string) userChoice.GetValue("ProgId");
                            if (!string.IsNullOrEmpty(prog))
                            {
                                // A ProgId of the form Applications\x.exe is reduced to x.exe, so
                                // GetApplicationFileLink can look it up by name.
                                prog = prog.Replace("Applications\\", string.Empty);
                            }

                            ExeDescriptor exeDescriptor = GetApplicationFileLink(prog);
                            AddFileToProgramList(programs, exeDescriptor);
                        }
                    }
                    LoadOpenWithSubkey("OpenWithList", programs, key);


                    using (RegistryKey openWithProgids = Registry.ClassesRoot.OpenSubKey($"{extension}\\OpenWithProgids"))
                    {
                        if (openWithProgids != null)
                        {
                            // Here the value names themselves are the class names; their data is
                            // not read.
                            foreach (string appProgId in openWithProgids.GetValueNames())
                            {
                                ExeDescriptor exeDescriptor = GetApplicationFileLink(appProgId);
                                AddFileToProgramList(programs, exeDescriptor);
                            }
                        }
                    }


                    // Scans every registered application and adds each one whose SupportedTypes
                    // key has a value named after the extension, e.g. ".txt".
                    using (RegistryKey appRoot = Registry.ClassesRoot.OpenSubKey("Applications"))
                    {
                        if (appRoot != null)
                        {
                            string[] apps = appRoot.GetSubKeyNames();
                            if (apps != null)
                            {
                                foreach (string app in apps)
                                {
                                    using (RegistryKey supportedTypes = appRoot.OpenSubKey($"{app}\\SupportedTypes"))
                                    {
                                        if (supportedTypes != null)
                                        {
                                            // Contains on the name array uses the default string
                                            // comparer, so the match is case-sensitive.
                                            if (supportedTypes.GetValueNames().Contains(extension))
                                            {
                                                ExeDescriptor exeDescriptor = GetApplicationFileLink(app);
                                                AddFileToProgramList(programs, exeDescriptor);

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return programs.ToArray();
        }

        /// <summary>
        /// Opens HKCR\fileType, or HKCR\path\fileType when path is given, and adds programs from
        /// that key's OpenWithList values and from its shell verb commands. A blank fileType or a
        /// missing key adds nothing.
        /// </summary>
        private static void LoadSystemFileAssociationsKey(List<ExeDescriptor> programs, string fileType, string path = null)
        {
            if (string.IsNullOrWhiteSpace(fileType)) { return; }

            string keySource = fileType;
            if (!string.IsNullOrWhiteSpace(path))
            {
                // Example: fileType "text" with path "SystemFileAssociations" opens
                // HKCR\SystemFileAssociations\text.
                keySource = $@"{path}\{fileType}";
            }

            using (RegistryKey applicationRegistryKey = Registry.ClassesRoot.OpenSubKey(keySource))
            {
                if (applicationRegistryKey == null) { return; }

                LoadOpenWithSubkey("OpenWithList", programs, applicationRegistryKey);
                // The empty app name gives these entries an empty ExeName; only ExePath matters
                // for deduplication.
                LoadShellFromApplicationsRegistry(programs, applicationRegistryKey, "");
            }
        }

        /// <summary>
        /// Treats each value of parentKey\subkey as a program name and resolves it through
        /// GetApplicationFileLink; a missing subkey adds nothing.
        /// </summary>
        private static void LoadOpenWithSubkey(string subkey, List<ExeDescriptor> programs, RegistryKey parentKey)
        {
            using (RegistryKey key = parentKey.OpenSubKey(subkey))
            {
                if (key != null)
                {
                    foreach (string keyName in key.GetValueNames())
                    {
                        // Each value's data, not its name, holds the program name, e.g. ed.exe.
                        string keyValue = (string)key.GetValue(keyName);

                        //Filter on values only
                        if (!keyValue.Contains(".")) { continue; }

                        ExeDescriptor app = GetApplicationFileLink(keyValue);
                        AddFileToProgramList(programs, app);
                    }
                }
            }
        }

        /// <summary>
        /// Appends fileDescriptor unless it is null, has a blank ExePath, or its ExePath already
        /// matches an entry through ArePathEquals. The earlier entry is kept, so call order decides
        /// which command line survives.
        /// </summary>
        private static void AddFileToProgramList(List<ExeDescriptor> programExeDescriptors, ExeDescriptor fileDescriptor)
        {
            if ((fileDescriptor == null) || string.IsNullOrWhiteSpace(fileDescriptor.ExePath)) { return; }

            foreach (ExeDescriptor p in programExeDescriptors)
            {
                // Comparison is by executable path only, so two different command lines for the
                // same executable count as one.
                if (ArePathEquals(fileDescriptor.ExePath, p.ExePath)) { return; }
            }

            programExeDescriptors.Add(fileDescriptor);
        }

        /// <summary>
        /// Resolves a program name such as ed.exe first through shell verbs under HKCR\Applications
        /// or HKCR itself, then through HKLM App Paths. Returns null when neither yields an
        /// existing file.
        /// </summary>
        private static ExeDescriptor GetApplicationFileLink(string app)
        {
            return GetFileLinkFromApplicationsRegistry(app) ?? GetFileLinkFromCurrentVersionRegistry(app);
        }

        /// <summary>
        /// Reads only the default value of App Paths\app, extracts its executable and returns it
        /// only if that file exists. ExeName is the lookup name, and ExePathWithArguments is the
        /// raw value.
        /// </summary>
        private static ExeDescriptor GetFileLinkFromCurrentVersionRegistry(string app)
        {
            using (RegistryKey pathsRoot = Registry.LocalMachine.OpenSubKey($@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\{app}"))
            {
                if (pathsRoot != null)
                {
                    string[] vNames = pathsRoot.GetValueNames();
                    if (vNames != null)
                    {
                        foreach (string vName in vNames)
                        {
                            //Take only the default
                            if (!string.IsNullOrEmpty(vName)) { continue; }

                            string rawFilePath = (string)pathsRoot.GetValue(vName);
                            string simplifiedFilePath = ExtractFilePath(rawFilePath);

                            //Take only existing system files
                            if (File.Exists(simplifiedFilePath))
                            {
                                return new ExeDescriptor
                                {
                                    ExeName = app,
                                    ExePath = simplifiedFilePath,
                                    ExePathWithArguments = rawFilePath
                                };
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Prefers HKCR\Applications\app\shell and falls back to HKCR\app\shell, so a class name
        /// works too. Returns the first verb, in sorted name order, whose command points to an
        /// existing file.
        /// </summary>
        private static ExeDescriptor GetFileLinkFromApplicationsRegistry(string app)
        {
            const string applicationsKey = @"Applications\";
            using (RegistryKey applicationShellRegistryKey = Registry.ClassesRoot.OpenSubKey(applicationsKey + app + "\\shell"))
            {
                using (RegistryKey applicationRegistryKey = applicationShellRegistryKey ?? Registry.ClassesRoot.OpenSubKey(app + "\\shell"))
                {
                    ExeDescriptor exeDescriptor = null;
                    if (applicationRegistryKey != null)
                    {
                        // FirstOrDefault stops the lazy GetShellVerbDescriptors loop at the first
                        // match, so later verbs are never opened.
                        exeDescriptor = GetShellVerbDescriptors(app, applicationRegistryKey).FirstOrDefault();
                        applicationRegistryKey.Close();
                    }

                    return exeDescriptor;
                }
            }
        }

        /// <summary>
        /// Used for the unknown and folder classes; the resulting ExeName is the executable's file
        /// name, not a lookup name.
        /// </summary>
        private static ExeDescriptor GetCustomLink(string customName)
        {
            using (RegistryKey shellRoot = Registry.ClassesRoot.OpenSubKey($"\\{customName}\\shell"))
            {
                return GetFileDescriptorFromApplicationsRegistry(shellRoot, normalizedFile => Path.GetFileName(normalizedFile));
            }
        }

        /// <summary>
        /// Follows the same verb walk as GetShellVerbDescriptors, but returns only the first match,
        /// names it with getExeName, and returns null for a null key.
        /// </summary>
        private static ExeDescriptor GetFileDescriptorFromApplicationsRegistry(RegistryKey applicationShellRegistryKey, Func<string, string> getExeName)
        {
            if (applicationShellRegistryKey == null) { return null; }

            string[] shellKeys = applicationShellRegistryKey.GetSubKeyNames();
            if (shellKeys == null) { return null; }

            // Sorting the verb names makes the choice independent of registry enumeration order,
            // e.g. edit is tried before open.
            Array.Sort(shellKeys);
            foreach (string verb in shellKeys)
            {
                using (RegistryKey appCommandRegistryKey = applicationShellRegistryKey.OpenSubKey($@"{verb}\command"))
                {
                    if (appCommandRegistryKey == null) { continue; }

                    string[] values = appCommandRegistryKey.GetValueNames();
                    if (values == null) { continue; }

                    if (values.Length == 0) { continue; }

                    // Only the first value of the command key is read. DelegateExecute names a
                    // handler rather than a command line, so that verb is skipped.
                    if (values[0] == "DelegateExecute") { continue; }

                    string rawFilePath = (string)appCommandRegistryKey.GetValue(values[0]);
                    string simplifiedFilePath = ExtractFilePath(rawFilePath);

                    //Take only existing system files
                    if (File.Exists(simplifiedFilePath))
                    {
                        return new ExeDescriptor
                        {
                            ExeName = getExeName(simplifiedFilePath),
                            ExePath = simplifiedFilePath,
                            ExePathWithArguments = rawFilePath
                        };
                    }
                }
            }

            return null;
        }

        private static void LoadShellFromApplicationsRegistry(List<ExeDescriptor> programs, RegistryKey root, string app)
        {
            // Adds every verb under root\shell whose command file exists, in sorted verb order,
            // each tagged with app as its ExeName.
            if (root == null) { return; }

            using (RegistryKey applicationShellRegistryKey = root.OpenSubKey("shell"))
            {
                if (applicationShellRegistryKey != null)
                {
                    foreach (ExeDescriptor exeDescriptor in GetShellVerbDescriptors(app, applicationShellRegistryKey))
                    {
                        AddFileToProgramList(programs, exeDescriptor);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Lazily yields one descriptor per verb of the shell key, sorted by name, whose command's
        /// first value resolves to an existing file. It skips verbs with no command key, no values,
        /// or DelegateExecute first. Being an iterator, it reads the registry during enumeration,
        /// so the caller must keep applicationShellRegistryKey open until enumeration ends.
        /// </summary>
        private static IEnumerable<ExeDescriptor> GetShellVerbDescriptors(string app, RegistryKey applicationShellRegistryKey)
        {
            string[] shellKeys = applicationShellRegistryKey.GetSubKeyNames();
            Array.Sort(shellKeys);
            foreach (string verb in shellKeys)
            {
                using (RegistryKey appCommandRegistryKey = applicationShellRegistryKey.OpenSubKey($@"{verb}\command"))
                {
                    string[] values = appCommandRegistryKey?.GetValueNames();
                    if (values == null) { continue; }

                    if (values.Length == 0) { continue; }

                    if (values[0] == "DelegateExecute") { continue; }

                    string rawFilePath = (string)appCommandRegistryKey.GetValue(values[0]);
                    string simplifiedFilePath = ExtractFilePath(rawFilePath);

                    //Take only existing system files
                    if (File.Exists(simplifiedFilePath))
                    {
                        // Several verbs may yield the same executable; callers either deduplicate
                        // through AddFileToProgramList or take only the first.
                        yield return new ExeDescriptor
                        {
                            ExeName = app,
                            ExePath = simplifiedFilePath,
                            ExePathWithArguments = rawFilePath
                        };
                    }
                }
            }
        }

        #endregion    
    }
}
