/*
 * A WPF user control; everything it shows comes from its XAML, which the constructor loads here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CALVAVO.Views.Functional
{
    /// <summary>
    /// Interaction logic for FunctionBlockView.xaml
    /// </summary>
    public partial class FunctionBlockView : UserControl
    {
        public FunctionBlockView()
        {
            // Creates the markup's elements and bindings.
            InitializeComponent();
        }
    }
}
