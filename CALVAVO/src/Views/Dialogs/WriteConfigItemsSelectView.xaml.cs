/*
 * Code-behind for the dialog that selects configuration items to write; it only builds XAML
 * controls.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class WriteConfigItemsSelectView : UserControl
    {
        public WriteConfigItemsSelectView()
        {
            InitializeComponent();
        }
    }
}
