using System.Windows;
using Velnetro.Components.FileAssociations.ViewModel;

namespace Velnetro.Components.FileAssociations.View
{
    /// <summary>
    /// Lists the programs of one file type, DataContext an EditAssociationViewModel. OK closes it
    /// with DialogResult true; the opener then saves the list.
    /// </summary>
    internal partial class HelperApplicationWindow : Window
    {
        public HelperApplicationWindow()
        {
            InitializeComponent();
        }

        private void EditSettings_Click(object sender, RoutedEventArgs e)
        {
            ((EditAssociationViewModel)DataContext).OpenEditDialog();
        }
    }
}
