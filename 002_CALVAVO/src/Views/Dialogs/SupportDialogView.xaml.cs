using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class SupportDialogView : UserControl
    {
        public SupportDialogView()
        {
            InitializeComponent();
        }
    }
}
