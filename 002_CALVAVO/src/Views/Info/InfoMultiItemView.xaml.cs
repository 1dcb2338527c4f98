using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoMultiItemView : UserControl
    {
        /// <summary>
        /// The XAML holds only an empty Grid, so the panel shows nothing until content is added.
        /// </summary>
        public InfoMultiItemView()
        {
            InitializeComponent();
        }
    }
}
