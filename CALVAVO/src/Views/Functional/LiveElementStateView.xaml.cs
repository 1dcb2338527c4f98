/*
 * A WPF user control whose code holds only a constructor, which loads the layout and any effects
 * declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace CALVAVO.Views.Functional
{
    /// <summary>
    /// Interaction logic for LiveElementStateView.xaml
    /// </summary>
    public partial class LiveElementStateView : UserControl
    {
        public LiveElementStateView()
        {
            // Builds the markup's elements before use.
            InitializeComponent();
        }
    }
}
