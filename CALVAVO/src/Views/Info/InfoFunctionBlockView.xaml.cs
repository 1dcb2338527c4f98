using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoFunctionBlockView : UserControl
    {
        /// <summary>
        /// Only builds the XAML; the ScrollViewer sv holds the block's properties.
        /// </summary>
        public InfoFunctionBlockView()
        {
            InitializeComponent();
        }
    }
}
