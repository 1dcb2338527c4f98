/*
 * Code-behind for a user control that loads its XAML content in the constructor and, through its
 * grid handler, stops any data grid wired to it from keeping a selection.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CALVAVO.Common;

namespace CALVAVO.Views.IndustrialEthernet
{
    /// <summary>
    /// Interaction logic for EthercatInputsView.xaml
    /// </summary>
    public partial class EthercatInputsView : UserControl
    {
        public EthercatInputsView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Clears both row and cell selection on every change, so the grid stays unselected.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (sender as DataGrid).UnselectAll();
            (sender as DataGrid).UnselectAllCells();
        }
    }
}
