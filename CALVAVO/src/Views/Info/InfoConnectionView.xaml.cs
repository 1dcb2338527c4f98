/*
 * Code-behind only runs InitializeComponent, so the control's content comes from XAML.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoConnectionView : UserControl
    {
        public InfoConnectionView()
        {
            InitializeComponent();
        }
    }
}
