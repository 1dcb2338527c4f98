using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CALVAVO.Common;
using CALVAVO.Common.Services;

namespace CALVAVO.Views.IndustrialEthernet
{
    /// <summary>
    /// Interaction logic for IndustrialEthernetView.xaml
    /// </summary>
    public partial class IndustrialEthernetView : UserControl
    {
        public IndustrialEthernetView()
        {
            // Creates IECombo, explicitPanel and IEContent; they are null before this call.
            InitializeComponent();
        }
    }
}
