/*
 * Code-behind for the configuration log dialog; it only builds its XAML controls.
 */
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
