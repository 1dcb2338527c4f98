/*
 * Code-behind for a dialog user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class KVPGridDialogView : UserControl
    {
        public KVPGridDialogView()
        {
            InitializeComponent();
        }
    }
}
