using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoStatusOutputView : UserControl
    {
        /// <summary>
        /// Only loads its XAML in the constructor, with no other code-behind logic.
        /// </summary>
        public InfoStatusOutputView()
        {
            InitializeComponent();
        }
    }
}
