using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
