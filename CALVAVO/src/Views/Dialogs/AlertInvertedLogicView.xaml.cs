/*
 * Code-behind for the inverted-logic alert dialog; the constructor only builds the XAML-defined
 * controls.
 */
using System.Windows.Controls;
using CALVAVO.ViewModel.Dialogs;

namespace CALVAVO.Views.Dialogs
{
    public partial class AlertInvertedLogicView : UserControl
    {
        public AlertInvertedLogicView()
        {
            InitializeComponent();
        }
    }
}
