using System.Windows;

namespace CALVAVO.Windows
{
    /// <summary>
    /// The language editor: every text of one language beside its English text, with the
    /// translations editable and a Save button. Its DataContext is the LanguageEditorVM that
    /// DialogProvider.ShowLanguageEditor gives it; the window is modeless.
    /// </summary>
    public partial class LanguageEditor : Window
    {
        public LanguageEditor()
        {
            InitializeComponent();
        }
    }
}
