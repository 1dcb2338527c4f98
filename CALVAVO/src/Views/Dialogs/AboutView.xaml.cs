using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : UserControl
    {
        /// <summary>
        /// Builds the visual tree from AboutView.xaml; named elements exist only after this runs.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
