/*
 * Code-behind for the XMP password dialog; it only loads its XAML-defined controls.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class XMPasswordView : UserControl
    {
        public XMPasswordView()
        {
            InitializeComponent();
        }
    }
}
