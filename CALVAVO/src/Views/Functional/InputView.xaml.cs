/*
 * A WPF user control whose code-behind only loads the elements declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CALVAVO.Views.Functional
{
    /// <summary>
    /// Interaction logic for InputView.xaml
    /// </summary>
    public partial class InputView : UserControl
    {
        public InputView()
        {
            // Builds the markup's element tree.
            InitializeComponent();
        }
    }
}
