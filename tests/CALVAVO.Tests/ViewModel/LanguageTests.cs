/*
 * Tests the language editor and language selection on RootVM against the real per-user languages
 * folder. Because that folder is shared with the running system, the constructor saves and removes
 * the Welsh and German files, then reloads Translations. Dispose deletes the test's Welsh file,
 * writes back the saved bytes and reloads again. The Missing helper applies the same row filter as
 * the language dump, comparing each row's current English hash with the hash stored with its
 * translation. Each test restores English as the current language in finally, since the culture is
 * shared by every test in the collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using CALVAVO.Language;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Messages;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>
    /// The language editor saves into the folder Translations reads (%APPDATA%\BSCXLanguages); each
    /// test starts without the Welsh and German files there and puts back those that were there.
    /// </summary>
    [Collection("RootVM")]
    public class LanguageTests : IDisposable
    {
        /// <summary>
        /// Welsh starts with no file once the constructor has run, so every one of its rows begins
        /// as missing.
        /// </summary>
        private static readonly CultureInfo Welsh = CultureInfo.GetCultureInfo("cy");
        private readonly string _file = Path.Combine(Translations.DefaultLanguagesFolder, "cy.xml");
        /// <summary>
        /// Holds the bytes of each file the constructor removed, keyed by path, so Dispose can
        /// write them back as they were.
        /// </summary>
        private readonly Dictionary<string, byte[]> _before = new Dictionary<string, byte[]>();

        public LanguageTests()
        {
            // Removing de.xml too means the German test sees only the texts the program ships
            // with, not texts saved in the folder.
            foreach (string file in new[] { _file, Path.Combine(Translations.DefaultLanguagesFolder, "de.xml") }.Where(File.Exists))
            {
                _before[file] = File.ReadAllBytes(file);
                File.Delete(file);
            }
            // Reloading after the delete keeps Translations from holding on to texts from the
            // removed files.
            Translations.Reload();
        }

        public void Dispose()
        {
            // The Welsh file is deleted first, so a Welsh file saved before the test is written
            // back afterwards instead of the test's own.
            if (File.Exists(_file))
                File.Delete(_file);
            foreach (KeyValuePair<string, byte[]> file in _before)
                File.WriteAllBytes(file.Key, file.Value);
            Translations.Reload();
        }

        /// <summary>App's -dumplang row filter.</summary>
        private static IEnumerable<LanguageEditorRowVM> Missing(LanguageEditorVM editor)
        {
            // A row with an empty translation also counts here, as the editor test shows for a new
            // language.
            return editor.Rows.Where(r => r.EnglishHash != r.TranslationEnHash);
        }

        [Fact]
        public void GermanShipsWithTheToolbarTextsAndFallsBackToEnglish()
        {
            var settings = new TestSettings();
            var root = new RootVM(settings, new TestDialogs());
            try
            {
                // Setting CurrentLanguage also stores the culture name in the settings, which the
                // next assert checks.
                root.CurrentLanguage = Assert.Single(root.Languages, l => l.Name == "de");
                Assert.Equal("de", settings.Language);
                Assert.Equal("Projekt öffnen", root.OpenFileCommand.Label.Translate(Translations.CurrentCulture));
                // ABOUT_TITLE has no German text, so the German table returns the English one.
                Assert.Equal("About", Translations.Current[root.CurrentLanguage][TextKey.ABOUT_TITLE]);
            }
            finally
            {
                root.CurrentLanguage = Translations.EnglishCulture;
                root.Dispose();
            }
        }

        [Fact]
        public void ATranslationWhoseEnglishChangedIsTheRowDumpLanguagesReports()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                var editor = new LanguageEditorVM(root, Welsh);
                // Every row gets a translation, so none is missing once the file is saved.
                foreach (LanguageEditorRowVM row in editor.Rows)
                    row.Translation = "cy " + row.OriginalEnglish;
                var raised = new List<string>();
                // Records property names raised by RootVM, so the test can check that saving
                // announces a changed Languages list.
                root.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
                editor.SaveCommand.Execute(null);

                Assert.Contains("Languages", raised);
                Assert.Contains(root.Languages, l => l.Name == "cy");
                Assert.Equal("cy Language", Translations.Current[Welsh][TextKey.MENU_LANGUAGE]);
                Assert.Empty(Missing(new LanguageEditorVM(root, Welsh)));

                // The English text changed after the translation was made: its stored hash is another.
                var document = new XmlDocument();
                document.Load(_file);
                XmlElement text = document.DocumentElement.ChildNodes.OfType<XmlElement>().Single(e => e.GetAttribute("id") == "MENU_LANGUAGE");
                // Overwriting the stored hash of one entry makes it look translated from other
                // English text; every other entry stays current.
                text.SetAttribute("enHash", "1");
                document.Save(_file);
                // Reload is needed for Translations and new editors to read the edited file.
                Translations.Reload();

                LanguageEditorRowVM changed = Assert.Single(Missing(new LanguageEditorVM(root, Welsh)));
                Assert.Equal(TextKey.MENU_LANGUAGE, changed.TextKey);
                Assert.Equal("cy Language", changed.Translation);
                Assert.Equal("Language", changed.OriginalEnglish);

                // Translating it again makes it a translation of the English text now.
                changed.Translation = "Iaith";
                // Editing the translation stores the hash of the current English, so the row stops
                // counting as missing.
                Assert.Equal(changed.EnglishHash, changed.TranslationEnHash);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void EditTranslationOpensTheEditorOnThatTextAndSavingKeepsTheOthersEnglish()
        {
            var settings = new TestSettings();
            var root = new RootVM(settings, new TestDialogs());
            try
            {
                // Welsh can be chosen before any Welsh file exists.
                root.CurrentLanguage = Welsh;
                Assert.Equal("cy", settings.Language);

                // TranslatedText sends it on the default messenger.
                Messenger.Default.Send(new EditTranslationMessage(TextKey.MENU_SAVE));

                // The message opens the editor as the only dialog, on the current culture, with
                // the row for the requested text selected.
                var editor = Assert.IsType<LanguageEditorVM>(Assert.Single(root.DialogStack));
                Assert.Equal(Welsh, editor.Culture);
                Assert.Equal(TextKey.MENU_SAVE, editor.SelectedRow.TextKey);
                // A language with no file yet has no texts of its own: every row is missing.
                Assert.Equal(string.Empty, editor.SelectedRow.Translation);
                Assert.Equal(editor.Rows.Count, Missing(editor).Count());

                editor.SelectedRow.Translation = "Cadw";
                // Saving closes the dialog. Rows left empty are saved with their English text, so
                // MENU_LANGUAGE still reads "Language" afterwards.
                editor.SaveCommand.Execute(null);

                Assert.Empty(root.DialogStack);
                Assert.Equal("Cadw", Translations.Current[Welsh][TextKey.MENU_SAVE]);
                Assert.Equal("Language", Translations.Current[Welsh][TextKey.MENU_LANGUAGE]);
                Assert.DoesNotContain(Missing(new LanguageEditorVM(root, Welsh)), r => r.TextKey == TextKey.MENU_SAVE);
            }
            finally
            {
                root.CurrentLanguage = Translations.EnglishCulture;
                root.Dispose();
            }
        }
    }
}
