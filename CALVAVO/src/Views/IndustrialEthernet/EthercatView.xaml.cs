/*
 * Code-behind for a user control whose constructor loads its XAML content; its grid handler stops
 * any data grid wired to it from keeping a selection.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CALVAVO.Common;

namespace CALVAVO.Views.IndustrialEthernet
{
    /// <summary>
    /// Interaction logic for EthercatView.xaml
    /// </summary>
    public partial class EthercatView : UserControl
    {
        public EthercatView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Clears row and cell selection on every change, so the grid never shows one.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (sender as DataGrid).UnselectAll();
            (sender as DataGrid).UnselectAllCells();
        }
    }
}
