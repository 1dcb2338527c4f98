/*
 * A WPF user control with no code beyond a constructor that loads the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CALVAVO.Views.Functional
{
    /// <summary>
    /// Interaction logic for FunctionalPageView.xaml
    /// </summary>
    public partial class FunctionalPageView : UserControl
    {
        public FunctionalPageView()
        {
            // Must precede any use of named elements.
            InitializeComponent();
        }
    }
}
