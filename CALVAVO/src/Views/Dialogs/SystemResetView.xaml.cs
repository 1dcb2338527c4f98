/*
 * Code-behind for the system reset dialog; it only loads its XAML-defined controls.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class SystemResetView : UserControl
    {
        public SystemResetView()
        {
            InitializeComponent();
        }
    }
}
