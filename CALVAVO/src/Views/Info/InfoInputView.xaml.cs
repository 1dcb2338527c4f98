/*
 * Code-behind adds no logic; InitializeComponent loads everything from the XAML.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Info
{
    public partial class InfoInputView : UserControl
    {
        public InfoInputView()
        {
            InitializeComponent();
        }
    }
}
