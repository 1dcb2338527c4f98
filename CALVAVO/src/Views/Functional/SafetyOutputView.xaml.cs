/*
 * Functional view whose code-behind only loads its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace CALVAVO.Views.Functional
{
    /// <summary>
    /// Interaction logic for SafetyOutputView.xaml
    /// </summary>
    public partial class SafetyOutputView : UserControl
    {
        public SafetyOutputView()
        {
            this.InitializeComponent();
        }
    }
}
