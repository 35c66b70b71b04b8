using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Velnetro.Components.FileAssociations.ViewModel;

namespace Velnetro.Components.FileAssociations.View
{
    /// <summary>
    /// Lists every file association, DataContext a DialogViewModel. OK closes it with
    /// DialogResult true; the opener then saves the settings.
    /// </summary>
    internal partial class EditDialogWindow : Window
    {
        private GridViewColumnHeader _sortColumn;
        private SortAdorner _sortAdorner;

        public EditDialogWindow()
        {
            InitializeComponent();
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            ((DialogViewModel)DataContext).Reset();
        }

        /// <summary>
        /// Sorts by the clicked column, ascending first and reversed on a second click of the same
        /// column, and marks that column's header with the arrow.
        /// </summary>
        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is GridViewColumnHeader column) || column.Tag == null)
            {
                return;
            }

            var direction = ListSortDirection.Ascending;
            if (_sortColumn != null)
            {
                AdornerLayer.GetAdornerLayer(_sortColumn).Remove(_sortAdorner);
                AssociationsList.Items.SortDescriptions.Clear();
                if (_sortColumn == column && _sortAdorner.Direction == ListSortDirection.Ascending)
                {
                    direction = ListSortDirection.Descending;
                }
            }

            _sortColumn = column;
            _sortAdorner = new SortAdorner(column, direction);
            AdornerLayer.GetAdornerLayer(column).Add(_sortAdorner);
            AssociationsList.Items.SortDescriptions.Add(new SortDescription((string)column.Tag, direction));
        }
    }
}
