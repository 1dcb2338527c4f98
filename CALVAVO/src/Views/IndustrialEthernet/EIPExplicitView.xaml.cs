/*
 * Code-behind for a WPF user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.IndustrialEthernet
{
    public partial class EIPExplicitView : UserControl
    {
        public EIPExplicitView()
        {
            InitializeComponent();
        }
    }
}
