using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class XMPLockConfirmView : UserControl
    {
        public XMPLockConfirmView()
        {
            InitializeComponent();
        }
    }
}
