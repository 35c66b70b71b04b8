/*
 * Edits the ordered list of programs used to open one file type or folder. The constructor wraps
 * the association's executable strings in ExecutableViewModel items, and the commands reorder,
 * add, remove or reload those items. Nothing reaches the association until Save writes the strings
 * back in list order. RelayCommand adapts the delegates to ICommand and refuses to run while
 * already running.
 */
using Velnetro.Common.ViewModels;
using Velnetro.Components.FileAssociations.Service;
using Velnetro.Components.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;

using System.Diagnostics;


namespace Velnetro.Components.FileAssociations.ViewModel
{
  class EditAssociationViewModel : BasePropertyChanged
  {
    private readonly FileAssociationViewModel _fileAssociationViewModel;
    private ExecutableViewModel _selectedExecutable;
    private readonly Action _requestEditDialog;
    private readonly Action _afterBrowseApplication;

    public EditAssociationViewModel(FileAssociationViewModel fileAssociationViewModel, Action requestEditDialog = null, Action afterBrowseApplication = null)
    {
      // AskMode is true exactly when a requestEditDialog callback is given; OpenEditDialog calls
      // that callback and does nothing without it.
      this.AskMode = requestEditDialog != null;
      this._fileAssociationViewModel = fileAssociationViewModel;
      this._requestEditDialog = requestEditDialog;
      this._afterBrowseApplication = afterBrowseApplication;

      this.BrowseCommand = new RelayCommand(ExecuteBrowse, (param) => true);
      this.ResetCommand = new RelayCommand(ExecuteReset, (param) => true);
      this.DeleteCommand = new RelayCommand(ExecuteDelete, (param) => true);
      this.MakeFirstCommand = new RelayCommand(ExecuteMakeFirst, CanMakeFirst);
      this.MakeLastCommand = new RelayCommand(ExecuteMakeLast, CanMakeLast);
      this.MoveUpCommand = new RelayCommand(ExecuteMoveUp, CanMoveUp);
      this.MoveDownCommand = new RelayCommand(ExecuteMoveDown, CanMoveDown);

      // Folders get an empty extension; otherwise a dot is prefixed, so "txt" becomes ".txt". This
      // dotted form is used for the icon lookup and for the initial items.
      this.Extension = fileAssociationViewModel.IsFolder ? "" : $".{fileAssociationViewModel.Extension}";
      this.ExtensionImage = SystemInfoFileService.FindIconForExtension(this.Extension, true);
      this.ExtensionName = fileAssociationViewModel.ExtensionName;

      this.ExecutableList = new ObservableCollection<ExecutableViewModel>();
      this.LoadExecutableList();
    }

    public ImageSource ExtensionImage { get; }
    public string ExtensionName { get; }
    public string Extension { get; }
    public bool AskMode { get; }
    public ICommand BrowseCommand { get; }
    public ICommand ResetCommand { get; }
    public ICommand DeleteCommand { get; }
    public ICommand MakeFirstCommand { get; }
    public ICommand MakeLastCommand { get; }
    public ICommand MoveUpCommand { get; }
    public ICommand MoveDownCommand { get; }
    public ObservableCollection<ExecutableViewModel> ExecutableList { get; }

    public ExecutableViewModel SelectedExecutable
    {
      get => _selectedExecutable;
      set => Set(ref _selectedExecutable, value);
    }

    public void Save()
    {
      // Replaces the association's list as a whole, so moves, deletions and additions all take
      // effect here, and the saved order is the displayed order.
      this._fileAssociationViewModel.ExecutableList.Clear();
      foreach (var executableVm in this.ExecutableList)
      {
        this._fileAssociationViewModel.ExecutableList.Add(executableVm.Executable);
      }
    }

    public void OpenEditDialog()
    {
      _requestEditDialog?.Invoke();
    }

    private bool CanMoveDown(object obj)
    {
      if (obj is ExecutableViewModel executableVm)
      {
        // Enabled only when the list has at least two items and this item is not already last,
        // e.g. with three items, index 2 is disabled.
        return this.ExecutableList.Count > 1
          && this.ExecutableList.IndexOf(executableVm) < this.ExecutableList.Count - 1;
      }
      return false;
    }

    private void ExecuteMoveDown(object obj)
    {
      // Execute checks the predicate again because it can be called without a CanExecute call
      // first.
      if (!CanMoveDown(obj)) return;

      var index = this.ExecutableList.IndexOf((ExecutableViewModel)obj);
      this.ExecutableList.Move(index, index + 1);
    }

    private bool CanMoveUp(object obj)
    {
      if (obj is ExecutableViewModel executableVm)
      {
        // Disabled for the first item; an item that is not in the list gives IndexOf -1 and is
        // also disabled.
        return this.ExecutableList.Count > 1
          && this.ExecutableList.IndexOf(executableVm) > 0;
      }
      return false;
    }

    private void ExecuteMoveUp(object obj)
    {
      if (!CanMoveUp(obj)) return;

      var index = this.ExecutableList.IndexOf((ExecutableViewModel)obj);
      this.ExecutableList.Move(index, index - 1);
    }

    private bool CanMakeLast(object obj)
    {
      if (obj is ExecutableViewModel executableVm)
      {
        return this.ExecutableList.Count > 1
          && this.ExecutableList.IndexOf(executableVm) < this.ExecutableList.Count - 1;
      }
      return false;
    }

    private void ExecuteMakeLast(object obj)
    {
      if (!CanMakeLast(obj)) return;
      // Moving to Count - 1 shifts every later item up by one, e.g. moving index 0 of [A,B,C]
      // gives [B,C,A].
      this.ExecutableList.Move(this.ExecutableList.IndexOf((ExecutableViewModel)obj), this.ExecutableList.Count - 1);
    }

    private bool CanMakeFirst(object obj)
    {
      if (obj is ExecutableViewModel executableVm)
      {
        return this.ExecutableList.Count > 1
          && this.ExecutableList.IndexOf(executableVm) > 0;
      }
      return false;
    }

    private void ExecuteMakeFirst(object obj)
    {
      if (!CanMakeFirst(obj)) return;
      this.ExecutableList.Move(this.ExecutableList.IndexOf((ExecutableViewModel)obj), 0);
    }

    private void ExecuteBrowse(object obj)
    {
      var dialog =
        new OpenFileDialog
        {
          CheckFileExists = true,
          AddExtension = true,
          DefaultExt = ".exe",
          Multiselect = false,
          Title = Strings.EditAssociationViewModel.BrowseTitle,
          Filter = Strings.EditAssociationViewModel.BrowseFilesFilter,
          InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
        };
      if (dialog.ShowDialog() == true)
      {
        var executableFile = dialog.FileName;
        // A path containing whitespace is wrapped in double quotes, e.g. C:\Program Files\x.exe,
        // and that quoted form is what gets compared and stored.
        if (executableFile.Any(char.IsWhiteSpace))
        {
          executableFile = $"\"{executableFile}\"";
        }
        // Choosing a program that is already listed selects the existing entry instead of adding a
        // duplicate.
        var res = this.ExecutableList.FirstOrDefault(e => SystemInfoFileService.ArePathEquals(e.Executable, executableFile));
        if (res == null)
        {
          // The new item gets the chosen file's own extension, taken from the unquoted FileName,
          // not the association's extension.
          res = new ExecutableViewModel(executableFile, Path.GetExtension(dialog.FileName));
          this.ExecutableList.Add(res);
        }
        this.SelectedExecutable = res;
        _afterBrowseApplication?.Invoke();
      }
    }

    private void ExecuteReset(object obj)
    {
      if (MessageBoxEx.Question(Strings.EditAssociationViewModel.ResetQuestion, Strings.EditAssociationViewModel.ResetQuestionTitle) != MessageBoxResult.OK)
        return;
      // The list is cleared before loading, so if loading or sorting throws, the empty catch
      // leaves the list empty.
      this.ExecutableList.Clear();

      try
      {
        var exeDescriptors = SystemInfoFileService.LoadOpenWithList(_fileAssociationViewModel.FileAssociationModel.Extension);
        List<ExecutableViewModel> executList = new List<ExecutableViewModel>();
        // Entries are sorted by the file type description of each ExePath but stored with
        // ExePathWithArguments. They are all collected before any is added to ExecutableList.
        foreach (var d in exeDescriptors.OrderBy(d => SystemInfoFileService.GetFileTypeDescription(d.ExePath)))
          executList.Add(new ExecutableViewModel(d.ExePathWithArguments, _fileAssociationViewModel.FileAssociationModel.Extension));
        foreach (var v in executList)
          this.ExecutableList.Add(v);
      }
      catch { }
    }

    private void ExecuteDelete(object obj)
    {
      // Removes the selected entry, not the command parameter; with nothing selected, nothing
      // happens.
      if (this.SelectedExecutable != null)
      {
        this.ExecutableList.Remove(this.SelectedExecutable);
      }
    }

    private void LoadExecutableList()
    {
      // Called from the constructor; the first entry becomes the selection, and an empty list
      // leaves SelectedExecutable null.
      this.ExecutableList.Clear();
      foreach (var executable in this._fileAssociationViewModel.ExecutableList)
      {
        ExecutableList.Add(new ExecutableViewModel(executable, Extension));
      }
      if (ExecutableList.Count > 0)
      {
        SelectedExecutable = ExecutableList[0];
      }
    }
  }

  class ExecutableViewModel
  {
    public ExecutableViewModel(string executable, string extension)
    {
      // If the application part is %1, the file is executed itself
      string appPath = SystemInfoFileService.ExtractFilePath(executable);
      // When the program part equals the ItselfPath marker, the name is the shell's friendly
      // application name for the extension and ExecutableFile is a fixed label. Otherwise the name
      // is the program's file type description and ExecutableFile is its file name.
      if (appPath == SystemInfoFileService.ItselfPath)
      {
        Executable = executable;
        ExecutableFile = Strings.Common.ExecuteItself;
        this.Name = Win32.Shlwapi.Utils.FileExtentionInfo(Win32.Shlwapi.AssocStr.FriendlyAppName, extension);

        ExtensionImage = SystemInfoFileService.GetAssociatedIcon(appPath);
      }
      else
      {
        Executable = executable;
        Name = SystemInfoFileService.GetFileTypeDescription(executable);
        ExecutableFile = Path.GetFileName(appPath);
        ExtensionImage = SystemInfoFileService.GetAssociatedIcon(appPath);
      }
    }

    public string Executable { get; private set; }
    public string ExecutableFile { get; private set; }
    public string Name { get; private set; }
    public ImageSource ExtensionImage { get; private set; }
  }

  class RelayCommand : ICommand
  {
    /// <summary>
    /// Null means the command is always enabled, except while it is executing.
    /// </summary>
    private readonly Predicate<object> _canExecute;
    private readonly Action<object> _execute;
    /// <summary>
    /// Set while this command is running, so it reports that it cannot execute, which
    /// blocks re-entry from the UI.
    /// </summary>
    private volatile bool _executing;
    private object _lock = new object();

    public RelayCommand(Action<object> execute)
        : this(execute, null)
    {

    }

    public RelayCommand(Action<object> execute, Predicate<object> canExecute)
    {
      this._execute = execute ?? throw new ArgumentNullException("execute");
      this._canExecute = canExecute;
    }

    [DebuggerStepThrough]
    public bool CanExecute(object parameter)
    {
      return !this._executing && (this._canExecute == null
          || this._canExecute.Invoke(parameter));
    }

    /// <summary>
    /// Handlers subscribe to CommandManager.RequerySuggested, so WPF checks CanExecute again
    /// whenever the command manager invalidates.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }

    public void Execute(object parameter)
    {
      lock (this._lock)
      {
        this._executing = true;
        // Invalidating before and after the delegate makes bound controls query again, so they are
        // disabled during the run and enabled after it.
        CommandManager.InvalidateRequerySuggested();
        this._execute.Invoke(parameter);
        this._executing = false;
        CommandManager.InvalidateRequerySuggested();
      }
    }
  }

}
