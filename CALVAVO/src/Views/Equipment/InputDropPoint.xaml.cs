/*
 * A WPF user control with only a constructor, which loads the elements declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CALVAVO.Views.Equipment
{
    /// <summary>
    /// Interaction logic for InputDropPoint.xaml
    /// </summary>
    public partial class InputDropPoint : UserControl
    {
        public InputDropPoint()
        {
            // Named elements are usable only after this.
            InitializeComponent();
        }
    }
}
