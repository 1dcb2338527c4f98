using System.Windows.Controls;

namespace CALVAVO.Views
{
	/// <summary>
	/// Interaction logic for FaultLogsView.xaml
	/// </summary>
	public partial class FaultLogsView : UserControl
	{
		/// <summary>
		/// Fault log view; its behaviour comes from the XAML and data context.
		/// </summary>
		public FaultLogsView()
		{
			InitializeComponent();
		}
	}
}
