/*
 * Code-behind for the edit-properties dialog; it only builds its XAML-defined controls.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class EditPropertiesView : UserControl
    {
        public EditPropertiesView()
        {
            InitializeComponent();
        }
    }
}
