/*
 * Code-behind for the single language editor view; the constructor only builds the controls
 * declared in its XAML.
 */
using System.Windows.Controls;

namespace CALVAVO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for LanguageEditorSingleView.xaml
    /// </summary>
    public partial class LanguageEditorSingleView : UserControl
    {
        public LanguageEditorSingleView()
        {
            InitializeComponent();
        }
    }
}
