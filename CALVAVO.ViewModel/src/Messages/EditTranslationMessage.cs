using CALVAVO.Language;

namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Asks for the translation of one text to be edited.
    /// </summary>
    public class EditTranslationMessage
    {
        public EditTranslationMessage(TextKey textKey)
        {
            TextKey = textKey;
        }

        public TextKey TextKey { get; private set; }
    }
}
