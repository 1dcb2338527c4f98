/*
 * Code-behind for the add-module dialog; it only loads its XAML-defined controls.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class AddModuleView : UserControl
    {
        public AddModuleView()
        {
            InitializeComponent();
        }
    }
}
