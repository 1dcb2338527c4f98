using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace CALVAVO.Views.Functional
{
    /// <summary>
    /// Interaction logic for DragNode.xaml
    /// </summary>
    public partial class DragNode : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements are null before it.
        /// </summary>
        public DragNode()
        {
            InitializeComponent();
        }
    }
}
