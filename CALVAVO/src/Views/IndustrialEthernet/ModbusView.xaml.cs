/*
 * WPF user control whose code-behind only builds the content declared in XAML.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.IndustrialEthernet
{
    public partial class ModbusView : UserControl
    {
        public ModbusView()
        {
            InitializeComponent();
        }
    }
}
