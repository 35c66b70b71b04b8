/*
 * Keeps an in-memory list of file associations, one per extension, and uses it to open files and
 * folders with a chosen program. The AddOrUpdate overloads all end in the single-association form,
 * which merges into an entry with the same extension or appends a new one. Opening a path runs
 * through GetExecutableArgsInternal: find the entry for the path's extension, add an ask-the-user
 * entry if none exists, pick an executable by the entry's CallMode, then split the command line
 * into program and arguments. The list and save handler are shared with the settings dialog, and
 * the handler gets the whole list after each confirmed ask dialog.
 */
using Velnetro.Common;
using Velnetro.Components.FileAssociations.Model;
using Velnetro.Components.FileAssociations.Service;
using Velnetro.Components.FileAssociations.View;
using Velnetro.Components.FileAssociations.ViewModel;
using Velnetro.Components.Win32.Shlwapi;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Velnetro.Components.FileAssociations
{
    public class Dialog
    {
        /// <summary>
        /// Optional callback that receives the whole association list. It is invoked after a
        /// confirmed ask dialog and passed to the settings view model, and it may be null.
        /// </summary>
        private readonly Action<IEnumerable<FileAssociation>> _saveHandler;
        /// <summary>
        /// AddOrUpdate never appends an entry whose extension matches an existing one when case is
        /// ignored. An empty extension stands for folders and "." stands for files without an
        /// extension.
        /// </summary>
        private readonly List<FileAssociation> _fileAssociations = new List<FileAssociation>();

        /// <summary>
        /// When true, opening a path whose extension has no entry creates an AlwaysAsk entry
        /// instead of throwing.
        /// </summary>
        public bool AutoAddAssociation { get; set; } = true;

        public Dialog(Action<IEnumerable<FileAssociation>> saveHandler = null) 
        {
            _saveHandler = saveHandler;
        }

        /// <summary>
        /// A match is by extension, ignoring case. If a factory is given, it receives the stored
        /// entry and the new one, and its result replaces the stored entry; otherwise Merge folds
        /// the new executables into the stored entry. Without a match the given object itself is
        /// appended, so later changes to that object show up in the list.
        /// </summary>
        public void AddOrUpdate(FileAssociation fileAssociation,
            Func<FileAssociation, FileAssociation, FileAssociation> updateValueFactory = null)
        {
            if (fileAssociation == null)
            {
                throw new ArgumentNullException(nameof(fileAssociation));
            }

            for (var index = 0; index < _fileAssociations.Count; index++)
            {
                var fa = _fileAssociations[index];
                if (string.Equals(fa.Extension, fileAssociation.Extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (updateValueFactory != null)
                    {
                        _fileAssociations[index] = updateValueFactory(fa, fileAssociation);
                    }
                    else
                    {
                        _fileAssociations[index] = Merge(fa, fileAssociation);
                    }

                    // Stops at the first match, so only one entry is touched.
                    return;
                }
            }

            _fileAssociations.Add(fileAssociation);
        }

        /// <summary>
        /// Items are applied in order, so a later item with the same extension updates the entry
        /// added or merged just before it. A null item throws partway through and leaves earlier
        /// items applied.
        /// </summary>
        public void AddOrUpdate(IEnumerable<FileAssociation> fileAssociations,
            Func<FileAssociation, FileAssociation, FileAssociation> updateValueFactory = null)
        {
            if (fileAssociations == null)
            {
                throw new ArgumentNullException(nameof(fileAssociations));
            }

            foreach (var fa in fileAssociations)
            {
                AddOrUpdate(fa, updateValueFactory);
            }
        }

        /// <summary>
        /// Builds an entry for a bare extension, by default AlwaysAsk with no executables, then
        /// adds or updates it. Empty or whitespace extensions throw ArgumentNullException, so the
        /// folder entry with an empty extension cannot be created through this overload.
        /// </summary>
        public void AddOrUpdate(string extension, 
            Func<string, FileAssociation> createValueFactory = null,
            Func<FileAssociation, FileAssociation, FileAssociation> updateValueFactory = null)
        {
            if (string.IsNullOrWhiteSpace(extension))
            {
                throw new ArgumentNullException(nameof(extension));
            }

            FileAssociation fa;
            if (createValueFactory != null)
            {
                fa = createValueFactory(extension);
            }
            else
            {
                fa = new FileAssociation 
                {
                    Extension = extension,
                    CallMode = CallMode.AlwaysAsk
                };
            }

            AddOrUpdate(fa, updateValueFactory);
        }

        /// <summary>
        /// Each extension goes through the single-extension overload, so a blank extension throws
        /// after the earlier ones are applied.
        /// </summary>
        public void AddOrUpdate(IEnumerable<string> extensions,
            Func<string, FileAssociation> createValueFactory = null,
            Func<FileAssociation, FileAssociation, FileAssociation> updateValueFactory = null)
        {
            if (extensions == null)
            {
                throw new ArgumentNullException(nameof(extensions));
            }

            foreach (var fa in extensions)
            {
                AddOrUpdate(fa, createValueFactory, updateValueFactory);
            }
        }

        public void OpenSettings()
        {
            OpenSettings(null);
        }

        /// <summary>
        /// Returns null when no program is chosen, for example when the ask dialog is cancelled or
        /// the system has no command. Throws if the path does not exist, or has no association
        /// while AutoAddAssociation is off.
        /// </summary>
        public Process OpenFile(string path)
        {
            var executableArgs = GetExecutableArgs(path);
            if (executableArgs != null)
            {
                return Process.Start(executableArgs.Exe, executableArgs.Args);
            }

            return null;
        }

        /// <summary>
        /// When no executable is chosen, startInfo is started as given, so the caller's own
        /// FileName and Arguments act as the fallback; otherwise both are overwritten.
        /// </summary>
        public Process OpenFileWith(string path, ProcessStartInfo startInfo)
        {
            var executableArgs = GetExecutableArgs(path);
            if (executableArgs != null)
            {
                startInfo.Arguments = executableArgs.Args;
                startInfo.FileName = executableArgs.Exe;
            }

            return Process.Start(startInfo);
        }

        /// <summary>
        /// Allows auto-adding, but whether an entry is actually added still depends on
        /// AutoAddAssociation.
        /// </summary>
        public ExecutableArgs GetExecutableArgs(string path)
        {
            return GetExecutableArgsInternal(path, true);
        }

        private ExecutableArgs GetExecutableArgsInternal(string path, bool useAutoAdd)
        {
            // Folders are accepted as well as files; the path counts as missing only when both
            // checks fail.
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                throw new InvalidOperationException($"File or folder does not exists: '{Path.GetFullPath(path)}'");
            }

            var association = FindAssociation(path);
            if (association == null)
            {
                // A missing entry is an error unless both the caller and AutoAddAssociation allow
                // adding one.
                if (!useAutoAdd || !AutoAddAssociation)
                {
                    throw new InvalidOperationException($"No association found for open file: '{Path.GetFullPath(path)}'");
                }

                // The key built here mirrors the one FindAssociation builds, so the next lookup
                // finds this entry: a folder gives "", "notes.txt" gives ".txt", and "Makefile"
                // gives ".".
                association = new FileAssociation
                {
                    CallMode = CallMode.AlwaysAsk,
                    Extension = Directory.Exists(path) ? string.Empty : Path.HasExtension(path) ? Path.GetExtension(path) : ".",
                    ExecutableList = null
                };

                // The entry is stored before the user is asked, so it stays in the list even if
                // the ask dialog is cancelled.
                AddOrUpdate(association);
            }

            string executable;
            // A confirmed dialog with no selected program still yields null here, because a blank
            // executable is treated like no choice.
            return TryGetExecutable(path, association, out executable) && !string.IsNullOrWhiteSpace(executable)
                ? ReplaceExecutableArgs(executable, path)
                : null;
        }

        /// <summary>
        /// Only the stored entry's ExecutableList changes; its CallMode and other values are kept.
        /// When the incoming entry has a list, the stored list is replaced by a fresh one holding
        /// the incoming executables without case-insensitive duplicates; for example, stored
        /// [a.exe] with incoming [B.exe, b.exe] becomes [B.exe]. When the incoming entry has no
        /// list, the stored list is kept, or becomes empty if it was null.
        /// </summary>
        private FileAssociation Merge(FileAssociation currentFileAssociation, FileAssociation fileAssociation)
        {
            if (currentFileAssociation.ExecutableList == null || fileAssociation.ExecutableList != null)
            {
                currentFileAssociation.ExecutableList = new List<string>();
            }

            AddUnique(currentFileAssociation.ExecutableList, fileAssociation.ExecutableList);
            return currentFileAssociation;
        }

        /// <summary>
        /// Appends each executable not already present (ignoring case) in first-seen order, and a
        /// null source adds nothing. Each check scans the whole target list, so the cost grows with
        /// the square of the list size.
        /// </summary>
        private void AddUnique(List<string> mergeList, List<string> executableList)
        {
            if (executableList == null)
            {
                return;
            }

            foreach (var executable in executableList)
            {
                if (mergeList.All(s => string.Compare(s, executable, StringComparison.InvariantCultureIgnoreCase) != 0))
                {
                    mergeList.Add(executable);
                }
            }
        }

        /// <summary>
        /// Uses "" for a folder, "." when Path.GetExtension returns empty, and otherwise the
        /// extension with its dot. Returns the first matching entry, or null.
        /// </summary>
        private FileAssociation FindAssociation(string path)
        {
            var fileExtension = "";
            if (!Directory.Exists(path))
            {
                fileExtension = Path.GetExtension(path);
                if (fileExtension == string.Empty)
                {
                    fileExtension = ".";
                }
            }

            return _fileAssociations.FirstOrDefault(fa => FileHelper.ExtensionsAreEqual(fa.Extension, fileExtension));
        }

        private bool TryGetExecutable(string path, FileAssociation fileAssociation, out string executable)
        {
            // AlwaysAsk shows the dialog on every open, even when executables are configured.
            if (fileAssociation.CallMode == CallMode.AlwaysAsk)
            {
                return TryGetExecutableByUserAsk(fileAssociation, out executable);
            }

            if (fileAssociation.CallMode == CallMode.CallFirstConfigured)
            {
                // Takes the first list entry, so list order sets priority; an empty or null list
                // falls back to asking.
                if (fileAssociation.ExecutableList != null && fileAssociation.ExecutableList.Count > 0)
                {
                    executable = fileAssociation.ExecutableList[0];
                    return true;
                }

                return TryGetExecutableByUserAsk(fileAssociation, out executable);
            }

            if (fileAssociation.CallMode == CallMode.CallSystemDefault)
            {
                // Queries the shell command string for the path's extension. The string may
                // contain placeholders such as %1, which ReplaceExecutableArgs later fills in.
                executable = Utils.FileExtentionInfo(AssocStr.Command, Path.GetExtension(path));
                return !string.IsNullOrWhiteSpace(executable);
            }

            // shouldn't happen
            executable = null;
            return false;
        }

        /// <summary>
        /// Shows the modal helper window over a view model that wraps the given entry. Its two
        /// callbacks open the settings dialog for this extension and set the helper window's result
        /// to true.
        /// </summary>
        private bool TryGetExecutableByUserAsk(FileAssociation fileAssociation, out string executable)
        {
            var helperWindow = new HelperApplicationWindow();
            var associationViewModel = new FileAssociationViewModel(fileAssociation);
            var viewModel = new EditAssociationViewModel(associationViewModel,
                    () => OpenSettings(associationViewModel.FileAssociationModel.Extension),
                    () => helperWindow.DialogResult = true);

            helperWindow.DataContext = viewModel;
            var dialogResult = helperWindow.ShowDialog();
            // Only an explicit true counts as confirmation; false or no result returns false, and
            // nothing is saved.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // Both view models are saved before the handler is given the whole list.
                viewModel.Save();
                associationViewModel.Save();
                _saveHandler?.Invoke(_fileAssociations);
                executable = viewModel.SelectedExecutable?.Executable;
                // Returns true even when no program is selected; the caller filters out the null
                // executable.
                return true;
            }

            executable = null;
            return false;
        }

        /// <summary>
        /// When the extracted program path contains this component's own path, the file itself
        /// becomes the program and that path is stripped from the command. Placeholders are tried
        /// in the order %1, %*, %l, and only the first kind found is replaced, at every occurrence.
        /// With no placeholder, the quoted file path is appended.
        /// </summary>
        private static ExecutableArgs ReplaceExecutableArgs(string commandLine, string filePath)
        {
            var programPath = SystemInfoFileService.ExtractFilePath(commandLine);
            if (programPath.Contains(SystemInfoFileService.ItselfPath))
            {
                programPath = filePath;                
                commandLine = SystemInfoFileService.RemoveFilePath(commandLine);
            }

            if (commandLine.Contains("%1"))
            {
                commandLine = commandLine.Replace("%1", filePath);
            }
            else if (commandLine.Contains("%*"))
            {
                commandLine = commandLine.Replace("%*", filePath);
            }
            else if (commandLine.Contains("%l"))
            {
                commandLine = commandLine.Replace("%l", filePath);
            }
            else
            {
                commandLine = $"{commandLine} \"{filePath}\"";
            }

            // Removing the program path can leave an empty pair of quotes where a quoted program
            // stood, and the second Replace drops it. Example: if programPath is C:\Apps\ed.exe
            // and the line became "C:\Apps\ed.exe" "C:\d\a.txt", the arguments are "C:\d\a.txt"
            // with its quotes.
            var args = commandLine.Replace(programPath, "")
                .Replace("\"\"", "")
                .Trim();

            return new ExecutableArgs(programPath, args);
        }

        /// <summary>
        /// Opens the settings window on the shared list and save handler, passing defaultExtension:
        /// null from the public overload, or the entry's extension from the ask dialog. The view
        /// model is saved only on an explicit true result.
        /// </summary>
        private void OpenSettings(string defaultExtension)
        {
            var viewModel = new DialogViewModel(_fileAssociations, _saveHandler, defaultExtension);
            var window = new EditDialogWindow {DataContext = viewModel};
            var result = window.ShowDialog();
            if (result.HasValue && result.Value)
            {
                viewModel.Save();
            }
        }
    }
}
