using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using log4net;
using CALVAVO.Language;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// Edits the texts of one language: a row for each TextKey with its English text and the
    /// language's own text. Save writes them to the language's file in the languages folder
    /// (Translations.DefaultLanguagesFolder, "&lt;tag&gt;.xml") and reloads Translations, so the
    /// program shows them. The LanguageEditor window shows all rows (DialogProvider.ShowLanguageEditor);
    /// RootVM shows it as a dialog on the row of one text when that text is to be edited
    /// (EditTranslationMessage, LanguageEditorSingleView).
    /// </summary>
    public class LanguageEditorVM : DialogBase
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LanguageEditorVM));

        private readonly RootVM _rootVM;
        private readonly List<LanguageEditorRowVM> _rows;
        private LanguageEditorRowVM _selectedRow;
        private StandardCommand _saveCommand;

        /// <summary>
        /// Only the language's own texts fill the rows: a language that has no file of its own yet
        /// starts with every row untranslated, not with the texts it would fall back to.
        /// </summary>
        public LanguageEditorVM(RootVM rootVM, CultureInfo culture)
        {
            _rootVM = rootVM;
            Culture = culture;

            Translations translations = Translations.Current;
            Translation language = translations[culture];
            if (!string.Equals(language.Culture.Name, culture.Name, StringComparison.OrdinalIgnoreCase))
            {
                language = null;
            }

            _rows = Enum.GetValues(typeof(TextKey)).Cast<TextKey>()
                        .Select(key => new LanguageEditorRowVM(key,
                                                               translations.English[key],
                                                               language == null ? string.Empty : language.GetTranslation(key) ?? string.Empty,
                                                               language == null ? null : language.GetEnHash(key)))
                        .ToList();
        }

        /// <summary>
        /// The language edited.
        /// </summary>
        public CultureInfo Culture { get; private set; }

        /// <summary>
        /// A row per TextKey, in the order of the enum.
        /// </summary>
        public IList<LanguageEditorRowVM> Rows
        {
            get { return _rows; }
        }

        /// <summary>
        /// The row being edited; the single-text dialog shows this one.
        /// </summary>
        public LanguageEditorRowVM SelectedRow
        {
            get { return _selectedRow; }
            set { Set(() => SelectedRow, ref _selectedRow, value); }
        }

        /// <summary>
        /// Saves the language and closes the dialog.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new StandardCommand(OnSave) { Label = TextVM.FromTextKey(TextKey.BUTTON_SAVE) };
                }

                return _saveCommand;
            }
        }

        /// <summary>
        /// Writes every row that has a translation, with the English hash it was made from, as
        /// &lt;translations&gt;&lt;text id="KEY" enHash="N"&gt;&lt;translation&gt;…&lt;/translation&gt;&lt;/text&gt;&lt;/translations&gt;,
        /// replacing the language's file; then Translations reads the languages folder again.
        /// </summary>
        public void Save()
        {
            string folder = Translations.DefaultLanguagesFolder;
            string file = Path.Combine(folder, Culture.Name + ".xml");
            Directory.CreateDirectory(folder);

            XmlDocument document = new XmlDocument();
            XmlElement translations = document.CreateElement("translations");
            document.AppendChild(translations);
            foreach (LanguageEditorRowVM row in _rows.Where(r => !string.IsNullOrEmpty(r.Translation)))
            {
                XmlElement text = document.CreateElement("text");
                text.SetAttribute("id", Enum.GetName(typeof(TextKey), row.TextKey));
                if (row.TranslationEnHash.HasValue)
                {
                    text.SetAttribute("enHash", row.TranslationEnHash.Value.ToString(CultureInfo.InvariantCulture));
                }
                XmlElement translation = document.CreateElement("translation");
                translation.InnerText = row.Translation;
                text.AppendChild(translation);
                translations.AppendChild(text);
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(file, settings))
            {
                document.Save(writer);
            }
            _log.InfoFormat("Saved the language {0} to {1}", Culture.Name, file);

            Translations.Reload();
            // A language saved for the first time joins the languages to choose from.
            _rootVM.RaisePropertyChanged(() => _rootVM.Languages);
        }

        private void OnSave()
        {
            Save();
            Close();
        }
    }
}
