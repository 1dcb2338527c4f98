/*
 * Code-behind for a user control whose constructor loads its XAML-defined content; the class adds
 * no logic of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CALVAVO.Common;

namespace CALVAVO.Views.IndustrialEthernet
{
    /// <summary>
    /// Interaction logic for IndustrialEthernetView.xaml
    /// </summary>
    public partial class IndustrialEthernetView : UserControl
    {
        public IndustrialEthernetView()
        {
            InitializeComponent();
        }
    }
}
