using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class CommProgressView : UserControl
    {
        public CommProgressView()
        {
            InitializeComponent();
        }
    }
}
