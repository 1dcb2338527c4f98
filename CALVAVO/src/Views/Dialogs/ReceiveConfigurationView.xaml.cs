/*
 * A WPF user control with no logic of its own; the constructor just loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;

namespace CALVAVO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ReceiveConfigurationView.xaml
    /// </summary>
    public partial class ReceiveConfigurationView : UserControl
    {
        public ReceiveConfigurationView()
        {
            // Creates the elements declared in the markup.
            InitializeComponent();
        }
    }
}
