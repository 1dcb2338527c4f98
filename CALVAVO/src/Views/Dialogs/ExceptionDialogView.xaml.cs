/*
 * Code-behind for the exception dialog; it only loads its XAML-defined controls.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class ExceptionDialogView : UserControl
    {
        public ExceptionDialogView()
        {
            InitializeComponent();
        }
    }
}
