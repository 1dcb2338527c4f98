/*
 * Code-behind for the wiring diagram toolbar; it only loads its XAML.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.WiringDiagram
{
    public partial class Toolbar : UserControl
    {
        public Toolbar()
        {
            InitializeComponent();
        }
    }
}
