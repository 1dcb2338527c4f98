using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for SupportDialogView.xaml
    /// </summary>
    public partial class SupportDialogView : UserControl
    {
        /// <summary>
        /// Support dialog view; its behaviour comes from XAML and data context.
        /// </summary>
        public SupportDialogView()
        {
            InitializeComponent();
        }
    }
}
