using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class ConfigLogView : UserControl
    {
        public ConfigLogView()
        {
            InitializeComponent();
        }
    }
}
