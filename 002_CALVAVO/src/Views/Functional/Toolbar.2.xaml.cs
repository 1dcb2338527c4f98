using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace CALVAVO.Views.Functional
{
    /// <summary>
    /// Interaction logic for Toolbar.xaml
    /// </summary>
    public partial class Toolbar : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements stay null until it has run.
        /// </summary>
        public Toolbar()
        {
            InitializeComponent();
        }
    }
}
