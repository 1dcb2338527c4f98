using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for XMPLockConfirmView.xaml
    /// </summary>
    public partial class XMPLockConfirmView : UserControl
    {
        /// <summary>
        /// XMP lock confirmation view; behaviour comes from XAML and data context.
        /// </summary>
        public XMPLockConfirmView()
        {
            InitializeComponent();
        }
    }
}
