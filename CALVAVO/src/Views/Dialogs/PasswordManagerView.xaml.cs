/*
 * Code-behind for a dialog user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class PasswordManagerView : UserControl
    {
        public PasswordManagerView()
        {
            InitializeComponent();
        }
    }
}
