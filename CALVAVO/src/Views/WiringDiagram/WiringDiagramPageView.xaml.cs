/*
 * Code-behind for a wiring diagram page view; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.WiringDiagram
{
    public partial class WiringDiagramPageView : UserControl
    {
        public WiringDiagramPageView()
        {
            InitializeComponent();
        }
    }
}
