/*
 * Wraps one FileAssociation for display and editing: it caches the extension's icon, description
 * and label, keeps an observable copy of the command lines, and exposes the call mode and a
 * computed summary text. The constructor fills the list from the model or, when the model has
 * none, from the system's open-with programs, then derives the starting call mode that Reset
 * restores. Any list or mode change recomputes ProgramName. Save writes the mode back and copies
 * the list only when needed.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Velnetro.Common.ViewModels;
using Velnetro.Components.FileAssociations.Model;
using Velnetro.Components.FileAssociations.Service;
using Velnetro.Components.FileAssociations.View;
using Velnetro.Components.Win32.Shlwapi;

namespace Velnetro.Components.FileAssociations.ViewModel
{
    internal class FileAssociationViewModel : BasePropertyChanged
    {
        private CallMode _callMode;
        private CallMode _defaultCallMode;
        private string _programName;
        private bool _executableListModified;

        public FileAssociationViewModel(FileAssociation fileAssociationModel)
        {
            FileAssociationModel = fileAssociationModel;
            ExtensionImage = SystemInfoFileService.FindIconForExtension(fileAssociationModel.Extension);
            ExtensionName = Utils.FileExtentionInfo(AssocStr.Filedescription, fileAssociationModel.Extension);
            // Example: ".txt" becomes "TXT"; the empty folder extension gives an empty label.
            Extension = fileAssociationModel.Extension.ToUpper().Replace(".", "");
            IsFolder = fileAssociationModel.Extension == string.Empty;
            ExecutableList = new ObservableCollection<string>();

            if (fileAssociationModel.ExecutableList != null)
            {
                foreach (string exe in fileAssociationModel.ExecutableList)
                {
                    ExecutableList.Add(exe);
                }
            }
            else
            {
                ResetExecutables();
            }

            // The handler is attached after the initial fill, so filling does not set
            // _executableListModified; later changes, including ResetExecutables called from
            // Reset, do set it.
            ExecutableList.CollectionChanged += ExecutableList_CollectionChanged;

            _defaultCallMode = FileAssociationModel.CallMode;

            // CallSystemDefault is offered only when the shell reports an executable for the
            // extension. If the model's effective mode is CallSystemDefault but none is reported,
            // the starting mode becomes AlwaysAsk. ToArray forces this filter to run once, here.
            CallModeList = ((CallMode[])System.Enum.GetValues(typeof(CallMode)))
                .Where(mode =>
                {
                    if (mode == CallMode.CallSystemDefault)
                    {
                        //There is no system default program registered
                        if (string.IsNullOrWhiteSpace(Utils.FileExtentionInfo(AssocStr.Exefile, FileAssociationModel.Extension)))
                        {
                            if (FileAssociationModel.CallMode == CallMode.CallSystemDefault)
                            {
                                _defaultCallMode = CallMode.AlwaysAsk;
                            }
                            return false;
                        }
                        return true;
                    }
                    return true;
                })
                .ToArray();

            // UpdateProgramName is also called explicitly afterwards, because the CallMode setter
            // only updates the name when Set reports a change.
            ResetCallMode();

            UpdateProgramName();
            EditCommand = new RelayCommand(Edit, CanEdit);
        }

        public bool IsFolder { get; }
        public FileAssociation FileAssociationModel { get; }
        public ImageSource ExtensionImage { get; }
        public string ExtensionName { get; }
        public string Extension { get; }

        public CallMode CallMode
        {
            get => _callMode;
            set
            {
                if (Set(ref _callMode, value))
                {
                    UpdateProgramName();
                }
            }
        }

        public CallMode[] CallModeList { get; }
        public ObservableCollection<string> ExecutableList { get; }

        public string ProgramName
        {
            get => _programName;

            private set => Set(ref _programName, value);
        }

        public ICommand EditCommand { get; }

        /// <summary>
        /// Always stores the mode. In AlwaysAsk mode an untouched list is not saved, so the model's
        /// ExecutableList stays as it was, possibly null, and the next load reads the system list
        /// again. In the other modes, or after any edit, the current list is copied.
        /// </summary>
        public void Save()
        {
            FileAssociationModel.CallMode = CallMode;
            if (CallMode == CallMode.AlwaysAsk && !_executableListModified) { return; }
            FileAssociationModel.ExecutableList = ExecutableList.ToList();
        }

        /// <summary>
        /// Reloads from LoadOpenWithList, sorted by each program's description; any failure leaves
        /// the list empty or partly filled. Once the handler is attached, Clear and Add raise
        /// CollectionChanged, so a later call marks the list modified and refreshes ProgramName.
        /// </summary>
        public void ResetExecutables()
        {
            ExecutableList.Clear();

            try
            {
                foreach (ExeDescriptor exeDescriptor in SystemInfoFileService.LoadOpenWithList(FileAssociationModel.Extension).OrderBy(d => SystemInfoFileService.GetFileTypeDescription(d.ExePath)))
                {
                    ExecutableList.Add(exeDescriptor.ExePathWithArguments);
                }
            }
            catch { }
        }

        public void Reset()
        {
            ResetExecutables();
            ResetCallMode();
        }

        private void ResetCallMode()
        {
            CallMode = _defaultCallMode;
        }

        /// <summary>
        /// Example: CallFirstConfigured with three entries gives the first entry's description
        /// followed by the Configured text for 3 in parentheses, while AlwaysAsk with three gives
        /// only the Configured text. CallSystemDefault shows the application title the shell
        /// reports for the extension.
        /// </summary>
        private void UpdateProgramName()
        {
            string programName = string.Empty;
            if (CallMode == CallMode.AlwaysAsk)
            {
                if (ExecutableList.Count == 0)
                {
                    programName = Strings.FileAssociationViewModel.NoneConfigured;
                }
                else if (ExecutableList.Count == 1)
                {
                    programName = SystemInfoFileService.GetFileTypeDescription(ExecutableList[0]);
                }
                else if (ExecutableList.Count > 1)
                {
                    programName = Strings.FileAssociationViewModel.Configured(ExecutableList.Count);
                }
            }
            else if (CallMode == CallMode.CallFirstConfigured)
            {
                if (ExecutableList.Count == 0)
                {
                    programName = Strings.FileAssociationViewModel.NoneConfigured;
                }
                else if (ExecutableList.Count == 1)
                {
                    programName = SystemInfoFileService.GetFileTypeDescription(ExecutableList[0]);
                }
                else if (ExecutableList.Count > 1)
                {
                    programName = $"{SystemInfoFileService.GetFileTypeDescription(ExecutableList[0])} ({Strings.FileAssociationViewModel.Configured(ExecutableList.Count)})";
                }
            }
            else if (CallMode == CallMode.CallSystemDefault)
            {
                programName = Utils.FileExtentionInfo(AssocStr.Apptitle, FileAssociationModel.Extension);
            }

            ProgramName = programName;
        }

        /// <summary>
        /// vm.Save runs only when the dialog result is true; closing or cancelling skips it.
        /// </summary>
        private void Edit(object obj)
        {
            EditAssociationViewModel vm = new EditAssociationViewModel(this);
            HelperApplicationWindow associationWindow = new HelperApplicationWindow
            {
                DataContext = vm
            };

            if (associationWindow.ShowDialog() == true)
            {
                vm.Save();
            }
        }

        /// <summary>
        /// Editing is disabled in CallSystemDefault mode, where the list does not feed ProgramName.
        /// </summary>
        private bool CanEdit(object obj)
        {
            return CallMode != CallMode.CallSystemDefault;
        }

        /// <summary>
        /// Every add, remove or clear marks the list as modified for Save, even if the final
        /// content equals the original.
        /// </summary>
        private void ExecutableList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _executableListModified = true;
            UpdateProgramName();
        }
    }
}
