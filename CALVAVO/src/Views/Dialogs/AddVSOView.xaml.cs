/*
 * Code-behind for the add VSO dialog; it only loads its XAML controls.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class AddVSOView : UserControl
    {
        public AddVSOView()
        {
            InitializeComponent();
        }
    }
}
