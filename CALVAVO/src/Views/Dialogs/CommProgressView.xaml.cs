/*
 * Code-behind for a dialog user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class CommProgressView : UserControl
    {
        public CommProgressView()
        {
            InitializeComponent();
        }
    }
}
