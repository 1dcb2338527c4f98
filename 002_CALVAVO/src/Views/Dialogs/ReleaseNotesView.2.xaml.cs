using System.Windows;
using System.Windows.Controls;
using CALVAVO.Common;
using GalaSoft.MvvmLight.Messaging;


namespace CALVAVO.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for ReleaseNotesView.xaml
	/// </summary>
	public partial class ReleaseNotesView : UserControl
	{
		/// <summary>
		/// Release notes view; its behaviour comes from the XAML and data context.
		/// </summary>
		public ReleaseNotesView()
		{
			InitializeComponent();
		}
	}
}
