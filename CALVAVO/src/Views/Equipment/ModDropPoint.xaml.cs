/*
 * A WPF user control whose code-behind simply loads its XAML layout and adds nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CALVAVO.Views.Equipment
{
    /// <summary>
    /// Interaction logic for ModDropPoint.xaml
    /// </summary>
    public partial class ModDropPoint : UserControl
    {
        public ModDropPoint()
        {
            // Builds the declared element tree.
            InitializeComponent();
        }
    }
}
