/*
 * Checks the text view models that turn keys, plain strings and model values into display text,
 * always translating against the English culture. The tests cover formats filled with translated
 * arguments, colon appending, and the texts made for cultures, pages, MAC addresses and enum
 * members. They also check that every key has a usable English format. Finally, they load another
 * language from a folder of XML files and check that it falls back to English one key at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.CheckList;
using CALVAVO.Model.Element;
using CALVAVO.Model.Functional;
using CALVAVO.Model.Property;
using CALVAVO.Networking;
using CALVAVO.Tests.Model;
using CALVAVO.ViewModel.Text;
using Xunit;

namespace CALVAVO.Tests.ViewModel
{
    public class TextTests
    {
        /// <summary>
        /// Every test translates to English, so the expected strings can be written out in full.
        /// </summary>
        private static readonly CultureInfo English = Translations.EnglishCulture;

        [Fact]
        public void FormatTextFillsTheTranslatedFormatWithTheTranslatedArguments()
        {
            // Placeholders index the arguments, so "{1} of {0}" with a and b gives "b of a".
            var swapped = new FormatTextVM(new StringTextVM("{1} of {0}"), new StringTextVM("a"), new StringTextVM("b"));
            Assert.Equal("b of a", swapped.Translate(English));
            Assert.Equal(new[] { "a", "b" }, swapped.Args.Select(a => a.Translate(English)));
            // Two format texts built from equal parts compare equal, so equality goes by value and
            // not by reference.
            Assert.Equal(new FormatTextVM(new StringTextVM("{1} of {0}"), new StringTextVM("a"), new StringTextVM("b")), swapped);

            var page = new FormatTextVM(new KeyTextVM(TextKey.COMMON_PAGE_FORMAT), new StringTextVM("3"));
            Assert.Equal(new KeyTextVM(TextKey.COMMON_PAGE_FORMAT), page.Format);
            // The key's English format filled with "3" gives "Page 3".
            Assert.Equal("Page 3", page.Translate(English));

            Project project = ProjectFactory.NewProject(ModuleType.SC26_2);
            Input input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
            // The check list entry's text starts with the input's full name, then the English
            // message.
            Assert.Equal(input.FullName + ": the input requires a connection.",
                TextVM.FromBuildEntry(new Entry(CheckListMessageType.INPUT_REQUIRES_CONNECTION, project, input)).Translate(English));
        }

        [Fact]
        public void AppendColonAddsOneColonUnlessTheEnglishTextHasOne()
        {
            // A text with no colon gets exactly one.
            Assert.Equal("Name:", new StringTextVM("Name").AppendColon().Translate(English));

            TextVM withColon = new KeyTextVM(TextKey.CONFIG_NAME_COLON);
            // A key whose text already ends in a colon is returned as the same instance, not
            // wrapped.
            Assert.Same(withColon, withColon.AppendColon());
        }

        [Fact]
        public void CultureTextIsTheUpperCaseNameAndHongKongShowsAsTaiwan()
        {
            // zh-HK shows as ZH-TW, while other cultures show their name in upper case.
            Assert.Equal("ZH-TW", TextVM.FromCultureInfo(new CultureInfo("zh-HK")).Translate(English));
            Assert.Equal("EN-US", TextVM.FromCultureInfo(new CultureInfo("en-US")).Translate(English));
        }

        [Fact]
        public void PageTextNumbersThePagesOfTheProjectFromOne()
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2);
            var second = new Page(2);
            project.FunctionalPages.Add(second);

            // Page numbers come from each page; the overload given 0 as its second argument gives
            // the short form "P2".
            Assert.Equal("Page 1", TextVM.FromFunctionalPage(project.FunctionalPages[0]).Translate(English));
            Assert.Equal("Page 2", TextVM.FromFunctionalPage(second).Translate(English));
            Assert.Equal("P2", TextVM.FromFunctionalPage(second, 0).Translate(English));
        }

        [Fact]
        public void MacAddressTextIsSixUpperCaseHexPairs()
        {
            var mac = new MACAddress { Byte0 = 0x0A, Byte1 = 0x1B, Byte2 = 0x2C, Byte3 = 0x3D, Byte4 = 0x4E, Byte5 = 0xF0 };
            // Each byte becomes two upper case hex digits, so 0x0A keeps its leading zero as "0A".
            Assert.Equal("0A:1B:2C:3D:4E:F0", TextVM.FromMacAddress(mac).Translate(English));
        }

        [Fact]
        public void EveryEnumMapHasATextKeyForEveryMemberOfItsEnum()
        {
            var missing = new List<string>();
            var covered = new HashSet<Type>();
            // Reflection finds every non-public static field of TextVM whose generic type name
            // starts with EnumMap, and takes that type's first generic argument as the enum it
            // maps.
            foreach (FieldInfo field in typeof(TextVM).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                .Where(f => f.FieldType.IsGenericType && f.FieldType.Name.StartsWith("EnumMap")))
            {
                Type enumType = field.FieldType.GetGenericArguments()[0];
                covered.Add(enumType);
                object map = field.GetValue(null);
                // Reflection names a C# indexer Item, so this fetches the map's lookup by member.
                PropertyInfo indexer = field.FieldType.GetProperty("Item");
                foreach (object value in Enum.GetValues(enumType))
                {
                    try
                    {
                        // An exception thrown inside the indexer arrives wrapped in
                        // TargetInvocationException, so an unmapped member is added to missing and
                        // the loop goes on; every gap is then reported in one failure.
                        var key = (TextKey)indexer.GetValue(map, new[] { value });
                        // A mapped key must also have English text.
                        Assert.False(string.IsNullOrEmpty(Translations.Current.English.GetTranslation(key)));
                    }
                    catch (TargetInvocationException)
                    {
                        missing.Add(field.Name + ": " + value);
                    }
                }
            }
            // Among them the kinds the tabs, the edit dialog, the check list and the device jobs name.
            Assert.Subset(covered, new HashSet<Type> { typeof(ElementType), typeof(PropertyType), typeof(CircuitType), typeof(PowerUpType),
                typeof(SimultaneityType), typeof(CheckListMessageType), typeof(OffCauseType), typeof(ServiceType) });
            Assert.Empty(missing);

            Assert.Equal("E-stop", TextVM.FromElementType(ElementType.EStop).Translate(English));
            Assert.Equal("Display the animation", TextVM.FromServiceType(ServiceType.DISPLAY_THE_ANIMATION).Translate(English));
        }

        [Fact]
        public void EveryTextKeyHasAnEnglishTextThatIsASafeFormat()
        {
            Translation english = Translations.Current.English;
            foreach (TextKey key in Enum.GetValues(typeof(TextKey)))
            {
                string text = english.GetTranslation(key);
                // The key name is the failure message, so a failure shows which key has no text.
                Assert.False(string.IsNullOrEmpty(text), key.ToString());
                // Throws on a stray brace or a placeholder beyond {2}.
                string.Format(text, "a", "b", "c");
                // The formats callers fill with a name or a count.
                string name = key.ToString();
                // The empty configuration format is exempt, so it may have no placeholder even
                // though its name ends in _FORMAT.
                bool filled = (name.StartsWith("CHECKLISTMESSAGETYPE_") || name.StartsWith("COMMON_")) && name.EndsWith("_FORMAT")
                    && key != TextKey.CHECKLISTMESSAGETYPE_CONFIGURATION_EMPTY_FORMAT;
                if (filled || name.Contains("_N_"))
                {
                    Assert.Contains("{0}", text);
                }
            }
            // The English hash stored for a key equals ComputeHash of its current English text.
            Assert.Equal(Translations.ComputeHash(english[TextKey.BUTTON_OK]), english.GetEnHash(TextKey.BUTTON_OK));
        }

        [Fact]
        public void AnotherLanguageComesFromItsFileAndFallsBackToEnglishKeyByKey()
        {
            // A unique temporary folder keeps runs apart; finally deletes it with everything
            // inside.
            string folder = Path.Combine(Path.GetTempPath(), "TextTests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // The German file translates BUTTON_CANCEL with enHash 12345, and also has an id
                // that is not a TextKey, which the load must get past without failing.
                File.WriteAllText(Path.Combine(folder, "de.xml"),
                    "<translations><text id=\"BUTTON_CANCEL\" enHash=\"12345\"><english>Cancel</english><translation>Abbrechen</translation></text>" +
                    "<text id=\"NO_SUCH_KEY\" enHash=\"1\"><translation>x</translation></text></translations>");
                // The file named missing_fr.xml does not give a French translation, as the culture
                // list and the fr lookup below show.
                File.WriteAllText(Path.Combine(folder, "missing_fr.xml"), "<translations/>");

                Translations translations = Translations.Load(folder);
                // English comes first, then each loaded language.
                Assert.Equal(new[] { "en", "de" }, translations.Cultures.Select(c => c.Name));

                // de-AT resolves to the de translation.
                Translation german = translations[new CultureInfo("de-AT")];
                Assert.Equal("Abbrechen", german[TextKey.BUTTON_CANCEL]);
                // The indexer falls back to the English text, while GetTranslation and GetEnHash
                // return null for a key the file does not translate.
                Assert.Equal("OK", german[TextKey.BUTTON_OK]);
                Assert.Null(german.GetTranslation(TextKey.BUTTON_OK));
                Assert.Equal(12345u, german.GetEnHash(TextKey.BUTTON_CANCEL));
                Assert.Null(german.GetEnHash(TextKey.BUTTON_OK));

                // A culture with no file gets the English Translation instance itself.
                Assert.Same(translations.English, translations[new CultureInfo("fr")]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
