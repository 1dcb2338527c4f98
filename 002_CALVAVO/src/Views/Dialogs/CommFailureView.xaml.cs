using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class CommFailureView : UserControl
    {
        public CommFailureView()
        {
            InitializeComponent();
        }
    }
}
