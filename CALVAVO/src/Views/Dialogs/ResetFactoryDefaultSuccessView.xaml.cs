/*
 * Code-behind for the reset-to-factory-default success dialog; it only builds its XAML controls.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class ResetFactoryDefaultSuccessView : UserControl
    {
        public ResetFactoryDefaultSuccessView()
        {
            InitializeComponent();
        }
    }
}
