using System.Windows.Controls;

namespace CALVAVO.Views.IndustrialEthernet
{
	/// <summary>
	/// Interaction logic for IndustrialEthernetView.xaml
	/// </summary>
	public partial class IndustrialEthernetView : UserControl
	{
		/// <summary>
		/// Industrial Ethernet view; its behaviour comes from XAML and data context.
		/// </summary>
		public IndustrialEthernetView()
		{
			InitializeComponent();
		}
	}
}
