using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace CALVAVO.Language
{
    /// <summary>
    /// The texts of every language the program knows. English is built in: one embedded resource
    /// holds an English text for each <see cref="TextKey"/> member. German ships beside it, as an
    /// embedded language file ("CALVAVO.Language.Languages.de.xml"). Every other language is a file
    /// that the language editor saves in the languages folder, named by its culture tag (for
    /// example "de.xml" or "zh-TW.xml"); such a file wins over the shipped file of its language key
    /// by key. A language that lacks a key falls back to the English text of that key.
    /// </summary>
    /// <remarks>
    /// A language file has the layout that -dumplang writes:
    /// <code>
    /// &lt;translations&gt;
    ///   &lt;text id="KEY" enHash="123"&gt;&lt;english&gt;…&lt;/english&gt;&lt;translation&gt;…&lt;/translation&gt;&lt;/text&gt;
    /// &lt;/translations&gt;
    /// </code>
    /// id names the TextKey member, enHash is the <see cref="ComputeHash"/> of the English text the
    /// translation was made from, so that a translation whose English has since changed can be
    /// found. The english element is kept for the translator only and is not read.
    /// </remarks>
    public sealed class Translations
    {
        /// <summary>
        /// The folder under %APPDATA% that holds the language files.
        /// </summary>
        public const string LanguagesFolderName = "BSCXLanguages";

        private const string EnglishResourceName = "CALVAVO.Language.English.xml";
        private const string ShippedLanguagePrefix = "CALVAVO.Language.Languages.";

        private static readonly object _sync = new object();
        private static Translations _current;
        private static CultureInfo _currentCulture = EnglishCulture;

        private readonly Translation _english;
        private readonly Dictionary<string, Translation> _languages;

        private Translations(Translation english, IEnumerable<Translation> languages)
        {
            _english = english;
            _languages = new Dictionary<string, Translation>(StringComparer.OrdinalIgnoreCase);
            foreach (Translation language in languages)
                _languages[language.Culture.Name] = language;
        }

        /// <summary>
        /// The neutral English culture ("en") that the built-in texts are written in.
        /// </summary>
        public static CultureInfo EnglishCulture => CultureInfo.GetCultureInfo("en");

        /// <summary>
        /// The translations of the program: English plus the language files found in
        /// <see cref="DefaultLanguagesFolder"/> when this is first read (and again on <see cref="Reload"/>).
        /// </summary>
        public static Translations Current
        {
            get
            {
                lock (_sync)
                {
                    if (_current == null)
                        _current = Load(DefaultLanguagesFolder);
                    return _current;
                }
            }
        }

        /// <summary>
        /// Reads the languages folder again, so that <see cref="Current"/> has the files the
        /// language editor has just saved.
        /// </summary>
        public static void Reload()
        {
            lock (_sync)
            {
                _current = Load(DefaultLanguagesFolder);
            }
        }

        /// <summary>
        /// %APPDATA%\BSCXLanguages, where the language editor saves its files.
        /// </summary>
        public static string DefaultLanguagesFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), LanguagesFolderName);

        /// <summary>
        /// The culture the user interface shows its texts in. It starts as English; the root view
        /// model sets it when the user picks a language. Setting null goes back to English.
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get { return _currentCulture; }
            set { _currentCulture = value ?? EnglishCulture; }
        }

        /// <summary>
        /// The culture the user interface shows its texts in (<see cref="CurrentCulture"/>).
        /// </summary>
        public static CultureInfo GetCultureInfo() => CurrentCulture;

        /// <summary>
        /// Reads the English resource, the shipped languages and every language file in the given
        /// folder. A folder that does not exist gives the built-in languages only. A file whose name
        /// is no culture tag, or which is not a translations document, is skipped.
        /// </summary>
        public static Translations Load(string languagesFolder)
        {
            Translation english = new Translation(EnglishCulture, ReadEnglish(), null, null);
            Dictionary<string, Translation> languages = new Dictionary<string, Translation>(StringComparer.OrdinalIgnoreCase);
            Assembly assembly = typeof(Translations).Assembly;
            foreach (string name in assembly.GetManifestResourceNames().Where(n => n.StartsWith(ShippedLanguagePrefix, StringComparison.Ordinal)))
            {
                ReadLanguageFile(languages, Path.GetFileNameWithoutExtension(name.Substring(ShippedLanguagePrefix.Length)), document =>
                {
                    using (Stream stream = assembly.GetManifestResourceStream(name))
                        document.Load(stream);
                }, english);
            }
            if (!string.IsNullOrEmpty(languagesFolder) && Directory.Exists(languagesFolder))
            {
                foreach (string file in Directory.GetFiles(languagesFolder, "*.xml").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                    ReadLanguageFile(languages, Path.GetFileNameWithoutExtension(file), document => document.Load(file), english);
            }
            return new Translations(english, languages.Values);
        }

        /// <summary>
        /// The built-in English texts.
        /// </summary>
        public Translation English => _english;

        /// <summary>
        /// The cultures that have texts: English first, then the languages loaded from files.
        /// </summary>
        public IEnumerable<CultureInfo> Cultures => new[] { _english.Culture }.Concat(_languages.Values.Select(l => l.Culture).OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase)).ToList();

        /// <summary>
        /// The texts for a culture: the language loaded for that culture, else for its parent
        /// culture (de-AT finds de), else English. Null means <see cref="CurrentCulture"/>.
        /// </summary>
        public Translation this[CultureInfo culture]
        {
            get
            {
                for (CultureInfo c = culture ?? CurrentCulture; c != null && !string.IsNullOrEmpty(c.Name); c = c.Parent)
                {
                    Translation language;
                    if (_languages.TryGetValue(c.Name, out language))
                        return language;
                    if (string.Equals(c.Name, _english.Culture.Name, StringComparison.OrdinalIgnoreCase))
                        return _english;
                }
                return _english;
            }
        }

        /// <summary>
        /// A hash of a text that is the same in every run and on every machine: 32-bit FNV-1a over
        /// the text's UTF-8 bytes.
        /// </summary>
        public static uint ComputeHash(string text)
        {
            uint hash = 2166136261u;
            foreach (byte b in Encoding.UTF8.GetBytes(text ?? string.Empty))
            {
                hash ^= b;
                hash = unchecked(hash * 16777619u);
            }
            return hash;
        }

        private static Dictionary<TextKey, string> ReadEnglish()
        {
            Dictionary<TextKey, string> texts = new Dictionary<TextKey, string>();
            using (Stream stream = typeof(Translations).Assembly.GetManifestResourceStream(EnglishResourceName))
            {
                if (stream == null)
                    throw new InvalidOperationException("The English texts resource " + EnglishResourceName + " is missing.");
                XmlDocument document = new XmlDocument();
                document.Load(stream);
                foreach (XmlElement text in document.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "text"))
                {
                    TextKey key;
                    if (TryParseKey(text.GetAttribute("id"), out key))
                        texts[key] = text.InnerText;
                }
            }
            return texts;
        }

        /// <summary>
        /// Reads a language file named by its culture tag into languages; the keys it has replace
        /// those of a file of the same language read before (the shipped one).
        /// </summary>
        private static void ReadLanguageFile(Dictionary<string, Translation> languages, string tag, Action<XmlDocument> load, Translation english)
        {
            CultureInfo culture;
            try
            {
                culture = CultureInfo.GetCultureInfo(tag);
            }
            catch (CultureNotFoundException)
            {
                return;
            }
            // English comes from the resource only.
            if (string.IsNullOrEmpty(culture.Name) || string.Equals(culture.Name, english.Culture.Name, StringComparison.OrdinalIgnoreCase))
                return;

            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            try
            {
                load(document);
            }
            catch (XmlException)
            {
                return;
            }
            if (document.DocumentElement == null || document.DocumentElement.Name != "translations")
                return;

            Translation before;
            languages.TryGetValue(culture.Name, out before);
            Dictionary<TextKey, string> texts = before == null ? new Dictionary<TextKey, string>() : new Dictionary<TextKey, string>(before._texts);
            Dictionary<TextKey, uint?> enHashes = before == null ? new Dictionary<TextKey, uint?>() : new Dictionary<TextKey, uint?>(before._enHashes);
            foreach (XmlElement text in document.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "text"))
            {
                TextKey key;
                XmlElement translation = text["translation"];
                // A row without a translation, or with an empty one, leaves the key to English.
                if (!TryParseKey(text.GetAttribute("id"), out key) || translation == null || string.IsNullOrEmpty(translation.InnerText))
                    continue;
                uint enHash;
                texts[key] = translation.InnerText;
                enHashes[key] = uint.TryParse(text.GetAttribute("enHash"), NumberStyles.None, CultureInfo.InvariantCulture, out enHash) ? enHash : (uint?)null;
            }
            languages[culture.Name] = new Translation(culture, texts, enHashes, english);
        }

        private static bool TryParseKey(string id, out TextKey key)
        {
            // Only names are accepted; a number would parse as a value and move with the enum.
            key = default(TextKey);
            return !string.IsNullOrEmpty(id) && !char.IsDigit(id[0]) && id[0] != '-' && Enum.TryParse(id, false, out key) && Enum.IsDefined(typeof(TextKey), key);
        }
    }

    /// <summary>
    /// The texts of one language. A key the language has no text for gives the English text.
    /// </summary>
    public sealed class Translation
    {
        internal readonly Dictionary<TextKey, string> _texts;
        internal readonly Dictionary<TextKey, uint?> _enHashes;
        private readonly Translation _fallback;

        internal Translation(CultureInfo culture, Dictionary<TextKey, string> texts, Dictionary<TextKey, uint?> enHashes, Translation fallback)
        {
            Culture = culture;
            _texts = texts;
            _enHashes = enHashes;
            _fallback = fallback;
        }

        /// <summary>
        /// The culture these texts are written for.
        /// </summary>
        public CultureInfo Culture { get; }

        /// <summary>
        /// The text of a key in this language, else in English. A key that has no English text
        /// either gives its own name, so that something shows.
        /// </summary>
        public string this[TextKey key]
        {
            get
            {
                string text;
                if (_texts.TryGetValue(key, out text))
                    return text;
                return _fallback != null ? _fallback[key] : key.ToString();
            }
        }

        /// <summary>
        /// This language's own text for a key, or null when it has none (the indexer then gives
        /// the English text).
        /// </summary>
        public string GetTranslation(TextKey key)
        {
            string text;
            return _texts.TryGetValue(key, out text) ? text : null;
        }

        /// <summary>
        /// The English hash a translation was made from: for English itself the hash of its
        /// current text; for another language the enHash saved with the translation, or null when
        /// the key has no translation or none was saved.
        /// </summary>
        public uint? GetEnHash(TextKey key)
        {
            if (_fallback == null)
                return _texts.ContainsKey(key) ? Translations.ComputeHash(_texts[key]) : (uint?)null;
            uint? hash;
            return _enHashes.TryGetValue(key, out hash) ? hash : null;
        }
    }
}
