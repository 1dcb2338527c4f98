using CALVAVO.Common;

namespace CALVAVO.Views.Isd
{
    /// <summary>
    /// Interaction logic for Toolbar.xaml
    /// </summary>
    public partial class Toolbar : System.Windows.Controls.UserControl
    {
        public Toolbar()
        {
            // Creates the back and forward buttons and the page menu from XAML.
            InitializeComponent();
        }
    }
}
