/*
 * A WPF user control whose constructor does nothing but load its XAML-declared layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace CALVAVO.Views
{
    /// <summary>
    /// Interaction logic for IndustrialEthernetView.xaml
    /// </summary>
    public partial class IndustrialEthernetView : UserControl
    {
        public IndustrialEthernetView()
        {
            // This builds the controls from the markup, so named elements are null until it runs.
            InitializeComponent();
        }
    }
}
