using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class ReleaseNotesView : UserControl
    {
        public ReleaseNotesView()
        {
            InitializeComponent();
        }
    }
}
