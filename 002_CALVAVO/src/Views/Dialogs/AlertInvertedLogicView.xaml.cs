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
