using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoProjectView : UserControl
    {
        /// <summary>
        /// The control's code-behind does nothing beyond InitializeComponent loading its XAML.
        /// </summary>
        public InfoProjectView()
        {
            InitializeComponent();
        }
    }
}
