/*
 * Code-behind for the alert dialog; it only loads its XAML-defined controls.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class AlertView : UserControl
    {
        public AlertView()
        {
            InitializeComponent();
        }
    }
}
