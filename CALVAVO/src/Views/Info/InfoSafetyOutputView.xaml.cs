using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoSafetyOutputView : UserControl
    {
        /// <summary>
        /// Partial UserControl whose XAML half supplies all content, loaded at construction.
        /// </summary>
        public InfoSafetyOutputView()
        {
            InitializeComponent();
        }
    }
}
