using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoFunctionBlockView : UserControl
    {
        /// <summary>
        /// Only builds the XAML; the ScrollViewer sv is declared with no content, so its content
        /// must be supplied from outside.
        /// </summary>
        public InfoFunctionBlockView()
        {
            InitializeComponent();
        }
    }
}
