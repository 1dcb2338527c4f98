using CALVAVO.Language;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// One text of the language editor: the English text of a key and its translation. The
    /// translation keeps the hash of the English text it was made from (TranslationEnHash); when
    /// that differs from the hash of the English text now (EnglishHash), the translation is
    /// missing or out of date (App's -dumplang lists those rows).
    /// </summary>
    public class LanguageEditorRowVM : ViewModelBase
    {
        private string _translation;
        private uint? _translationEnHash;

        public LanguageEditorRowVM(TextKey textKey, string originalEnglish, string translation, uint? translationEnHash)
        {
            TextKey = textKey;
            OriginalEnglish = originalEnglish;
            EnglishHash = Translations.ComputeHash(originalEnglish);
            _translation = translation;
            _translationEnHash = translationEnHash;
        }

        public TextKey TextKey { get; private set; }

        /// <summary>
        /// The English text of the key now.
        /// </summary>
        public string OriginalEnglish { get; private set; }

        /// <summary>
        /// The hash of OriginalEnglish (Translations.ComputeHash), the same on every run. It always
        /// has a value; it is nullable to be compared with TranslationEnHash.
        /// </summary>
        public uint? EnglishHash { get; private set; }

        /// <summary>
        /// The hash of the English text the translation was made from, as the language file keeps
        /// it; null when there is no translation (or the file kept no hash).
        /// </summary>
        public uint? TranslationEnHash
        {
            get { return _translationEnHash; }
            private set { Set(() => TranslationEnHash, ref _translationEnHash, value); }
        }

        /// <summary>
        /// The language's own text; empty when the key has none and shows in English. Editing it
        /// makes it a translation of the English text now; emptying it leaves the key to English.
        /// </summary>
        public string Translation
        {
            get { return _translation; }
            set
            {
                if (Set(() => Translation, ref _translation, value))
                {
                    TranslationEnHash = string.IsNullOrEmpty(value) ? null : EnglishHash;
                }
            }
        }
    }
}
