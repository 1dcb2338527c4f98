/*
 * WPF user control whose constructor only loads the body defined in its XAML.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoElementReferenceView : UserControl
    {
        public InfoElementReferenceView()
        {
            InitializeComponent();
        }
    }
}
