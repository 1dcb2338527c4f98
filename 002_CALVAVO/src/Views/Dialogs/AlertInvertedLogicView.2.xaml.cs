using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for AlertInvertedLogicView.xaml
	/// </summary>
	public partial class AlertInvertedLogicView : UserControl
	{
		/// <summary>
		/// Inverted logic alert view; its behaviour comes from XAML and data context.
		/// </summary>
		public AlertInvertedLogicView()
		{
			InitializeComponent();
		}
	}
}
