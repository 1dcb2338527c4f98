using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoMultiItemView : UserControl
    {
        /// <summary>
        /// The XAML shows how many items are selected and the names of the elements among them.
        /// </summary>
        public InfoMultiItemView()
        {
            InitializeComponent();
        }
    }
}
