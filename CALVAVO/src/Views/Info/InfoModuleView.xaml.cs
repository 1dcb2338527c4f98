/*
 * Holds no behavior in code; the constructor only builds the XAML tree.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoModuleView : UserControl
    {
        public InfoModuleView()
        {
            InitializeComponent();
        }
    }
}
