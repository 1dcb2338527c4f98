using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class AddVSOView : UserControl
    {
        public AddVSOView()
        {
            InitializeComponent();
        }
    }
}
