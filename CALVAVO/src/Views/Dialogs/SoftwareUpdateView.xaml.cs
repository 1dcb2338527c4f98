/*
 * Code-behind for the software update dialog that builds its XAML controls and opens a hyperlink's
 * target through Process.Start.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace CALVAVO.Views.Dialogs
{
    public partial class SoftwareUpdateView : UserControl
    {
        public SoftwareUpdateView()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link's absolute URI is the only value passed to Process.Start.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled ends WPF's own navigation for this link.
            e.Handled = true;
        }
    }
}
