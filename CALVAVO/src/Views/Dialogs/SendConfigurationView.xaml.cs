/*
 * A WPF user control whose code holds nothing but a constructor that loads its XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;

namespace CALVAVO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for SendConfigurationView.xaml
    /// </summary>
    public partial class SendConfigurationView : UserControl
    {
        public SendConfigurationView()
        {
            // Builds the declared elements and bindings.
            InitializeComponent();
        }
    }
}
