/*
 * Holds the file associations shown in a dialog, each wrapped in a FileAssociationViewModel, plus
 * an optional preselected entry. Save and Reset are passed on to every item, and Save then hands
 * the underlying models to the handler supplied by the caller.
 */
using Velnetro.Components.FileAssociations.Model;
using Velnetro.Components.FileAssociations.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velnetro.Components.FileAssociations.ViewModel
{
  class DialogViewModel
  {
    private readonly Action<IEnumerable<FileAssociation>> _saveHandler;

    public DialogViewModel(IEnumerable<FileAssociation> associations, Action<IEnumerable<FileAssociation>> saveHandler, string defaultExtension)
    {
      this._saveHandler = saveHandler;
      this.FileAssociations = new ObservableCollection<FileAssociationViewModel>();
      if (associations != null)
      {
        foreach (var association in associations.Select(fileAssociation => new FileAssociationViewModel(fileAssociation)))
        {
          this.FileAssociations.Add(association);
        }
        if (!string.IsNullOrEmpty(defaultExtension))
        {
          // SelectedAssociation stays null when associations is null, defaultExtension is empty,
          // or no entry matches; the first match wins.
          this.SelectedAssociation = this.FileAssociations.FirstOrDefault(association => Velnetro.Common.FileHelper.ExtensionsAreEqual(association.FileAssociationModel.Extension, defaultExtension));
        }
      }
    }

    public ObservableCollection<FileAssociationViewModel> FileAssociations { get; }
    public FileAssociationViewModel SelectedAssociation { get; }

    public void Save()
    {
      foreach (var fileAssociationViewModel in this.FileAssociations) { fileAssociationViewModel.Save(); }
      // Items save before the handler runs; the handler gets a lazy Select, so each enumeration
      // reads FileAssociations as it is at that moment.
      this._saveHandler?.Invoke(FileAssociations.Select(faVm => faVm.FileAssociationModel));
    }

    public void Reset()
    {
      foreach (var fileAssociationViewModel in this.FileAssociations) { fileAssociationViewModel.Reset(); }
    }
  }
}
