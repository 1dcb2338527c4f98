/*
 * A WPF user control; its code-behind does nothing beyond loading its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CALVAVO.Views.Functional
{
    /// <summary>
    /// Interaction logic for OutputPointView.xaml
    /// </summary>
    public partial class OutputPointView : UserControl
    {
        public OutputPointView()
        {
            // Named elements are usable only after this.
            InitializeComponent();
        }
    }
}
