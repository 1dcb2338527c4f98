using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for ConfirmResponseTimeChangeView.xaml
	/// </summary>
	public partial class ConfirmResponseTimeChangeView : UserControl
	{
		/// <summary>
		/// Dialog view; its behaviour comes from the XAML and its data context.
		/// </summary>
		public ConfirmResponseTimeChangeView()
		{
			InitializeComponent();
		}
	}
}
