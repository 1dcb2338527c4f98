using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    public partial class LanguageEditorSingleView : UserControl
    {
        public LanguageEditorSingleView()
        {
            InitializeComponent();
        }
    }
}
