/*
 * Code-behind for the continue-configuration dialog; it only loads its XAML-defined controls.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class ContinueConfigView : UserControl
    {
        public ContinueConfigView()
        {
            InitializeComponent();
        }
    }
}
