using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class AddModuleView : UserControl
    {
        public AddModuleView()
        {
            InitializeComponent();
        }
    }
}
