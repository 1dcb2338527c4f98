/*
 * Loading indicator that builds its XAML content, then finds the progressStoryBoard animation
 * resource and starts it right away in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace CALVAVO.Views.CustomControl
{
    public partial class ThreeDotsLoading : UserControl
    {
        public ThreeDotsLoading()
        {
            InitializeComponent();
            ((System.Windows.Media.Animation.Storyboard)this.TryFindResource("progressStoryBoard")).Begin();
        }
    }
}
