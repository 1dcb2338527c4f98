/*
 * Starts the application in one of two modes. With a conversion switch, it turns a project file
 * between its XML and binary forms and exits at once. Otherwise it builds the main window and its
 * RootVM, wires language and shutdown events, checks the interop library and acts on command-line
 * switches. RootVM is the shared state: the window binds to it, the exception handler pushes
 * dialogs onto its DialogStack, DumpLanguages reads its languages, and OnExit persists and
 * disposes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml;
using log4net;
using CALVAVO.Converters;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Services;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Text;
using CALVAVO.Windows;

namespace CALVAVO
{
    public partial class App : Application
    {
        /// <summary>
        /// Shared logger for startup failures and for exceptions caught on the dispatcher.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(App));

        /// <summary>
        /// Stays null after a conversion run or a failure before its construction, which OnExit
        /// checks for.
        /// </summary>
        private RootVM _rootVM;
        private MainWindow _window;

        /// <summary>
        /// Lazily filters the assembly's types to those assignable to baseType, excluding baseType
        /// itself; abstract classes and derived interfaces are included.
        /// </summary>
        public IEnumerable<Type> FindDerivedTypes(Assembly assembly, Type baseType)
        {
            return assembly.GetTypes().Where(t => t != baseType && baseType.IsAssignableFrom(t));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Headless conversion: arguments such as {-xsc2xcc, source, target} read an XML
            // project, write it as binary, run the binary rule check and exit without creating a
            // window.
            if (e.Args.Length >= 3 && e.Args[0] == "-xsc2xcc")
            {
                XmlProject xmlProject = new XmlProject(new FileInfo(e.Args[1]));
                BinaryProject binaryProject = BinaryProject.CreateFromXml(xmlProject);
                binaryProject.WriteToFile(new FileInfo(e.Args[2]));
                binaryProject.RunBinaryRuleCheck();
                Shutdown();
                return;
            }
            // Reverse conversion from a binary project to XML, also exiting before any UI exists.
            if (e.Args.Length >= 3 && e.Args[0] == "-xcc2xsc")
            {
                BinaryProject binaryProject;
                BinaryProject.TryReadFromFile(new FileInfo(e.Args[1]), out binaryProject);
                XmlProject xmlProject = binaryProject.ToXml();
                using (FileStream stream = new FileInfo(e.Args[2]).OpenWrite())
                {
                    // OpenWrite does not truncate an existing file, so without this a shorter
                    // output would leave trailing bytes of the old content.
                    stream.SetLength(0L);
                    xmlProject.CopyToStream(stream);
                }
                Shutdown();
                return;
            }
            try
            {
                base.OnStartup(e);
                // From here on, UI-thread exceptions go to the handler that reports them through
                // the view model instead of ending the process.
                DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
                _window = new MainWindow();
                _rootVM = new RootVM(new RecentFileProvider(), new DialogProvider());
                // The window's Language, taken from the current culture's IETF tag, sets the
                // culture WPF bindings below it use for formatting.
                string languageTag = _rootVM.CurrentLanguage.IetfLanguageTag;
                XmlLanguage language = XmlLanguage.GetLanguage(languageTag);
                _window.Language = language;
                // Keeps the window language in step with language switches, and clears the static
                // Layout2Points cache whenever the model is replaced.
                _rootVM.PropertyChanged += (s, se) =>
                {
                    if (se.PropertyName == "CurrentLanguage")
                    {
                        XmlLanguage newLanguage = XmlLanguage.GetLanguage(_rootVM.CurrentLanguage.IetfLanguageTag);
                        _window.Language = newLanguage;
                    }
                    if (se.PropertyName == "Model")
                    {
                        Layout2Points.ClearCache();
                    }
                };
                _rootVM.ShutDownApplication += (s, se) =>
                {
                    // Delegate.BeginInvoke runs the close on a thread-pool thread via
                    // ViewModelBase.Invoke, so whoever raised ShutDownApplication returns before
                    // the window starts closing.
                    Action closeWindow = () => ViewModelBase.Invoke(() => _window.Close());
                    closeWindow.BeginInvoke(null, null);
                };
                _window.DataContext = _rootVM;
                _window.Show();
                // The interop check runs after the window is visible; a failure only shows a
                // message and startup continues.
                try
                {
                    uint libraryVersion = XS26InteropLibrary.GetLibraryVersion();
                    if (libraryVersion < 3u)
                    {
                        MessageBox.Show("The required file 'CALVAVO.Interop.dll' is not the right version please contact Contoso Automation", "Contoso Interop Initialization Problem");
                    }
                }
                catch (Exception interopException)
                {
                    // The OS check only chooses which message to show, e.g. an XP host without
                    // Service Pack 3 gets the one naming that requirement.
                    if (!IsXPServicePackThreeOrHigher())
                    {
                        MessageBox.Show("The required file 'CALVAVO.Interop.dll' failed to load.  Windows XP Service Pack 3 or higher is required. Please verify operating system and contact Contoso Automation if problem persists." + Environment.NewLine + interopException.Message, "Contoso Interop Initialization Problem");
                    }
                    else
                    {
                        MessageBox.Show("The required file 'CALVAVO.Interop.dll' failed to load please contact Contoso Automation" + Environment.NewLine + interopException.Message, "Contoso Interop Initialization Problem");
                    }
                }
                if (_log.IsInfoEnabled)
                {
                    foreach (var arg in e.Args.Select((a, i) => new { i, a }))
                    {
                        _log.InfoFormat("arg{0}: {1}", arg.i, arg.a);
                    }
                }
                // Switches match case-insensitively and in any position, so -DumpLang works too.
                if (e.Args.Any(a => a.ToLower() == "-dumplang"))
                {
                    DumpLanguages();
                }
                // Only the first argument naming an existing file is opened.
                if (e.Args.Any(a => File.Exists(a)))
                {
                    string filePath = e.Args.First(a => File.Exists(a));
                    FileInfo fileInfo = new FileInfo(filePath);
                    _rootVM.OnOpenFile(fileInfo, false);
                }
                // Saving and closing happen only if a file was actually loaded above.
                if (e.Args.Any(a => a.ToLower() == "-saveclose") && _rootVM.ModelFile != null)
                {
                    _rootVM.SaveFileCommand.Execute(null);
                    _window.Close();
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat(ex.Message);
                _log.ErrorFormat(ex.GetType().FullName);
                _log.ErrorFormat(ex.StackTrace);
                MessageBox.Show(ex.Message);
                Shutdown();
            }
        }

        /// <summary>
        /// Compares with NT 5.1: e.g. 6.1 returns true at the major check, 5.2 at the minor check,
        /// and 5.1 only if the service pack string is exactly "Service Pack 3"; non-NT platforms,
        /// major versions below 5 and 5.0 return false.
        /// </summary>
        private static bool IsXPServicePackThreeOrHigher()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return false;
            }
            if (Environment.OSVersion.Version.Major < 5)
            {
                return false;
            }
            if (Environment.OSVersion.Version.Major > 5)
            {
                return true;
            }
            if (Environment.OSVersion.Version.Minor < 1)
            {
                return false;
            }
            if (Environment.OSVersion.Version.Minor > 1)
            {
                return true;
            }
            return Environment.OSVersion.ServicePack == "Service Pack 3";
        }

        /// <summary>
        /// Writes one missing_&lt;tag&gt;.xml per non-English language into the current directory,
        /// e.g. missing_de.xml, listing each text whose English hash differs from the hash its
        /// translation was made against.
        /// </summary>
        private void DumpLanguages()
        {
            foreach (System.Globalization.CultureInfo culture in _rootVM.Languages.Where(l => l.IetfLanguageTag != "en"))
            {
                LanguageEditorVM editor = new LanguageEditorVM(_rootVM, culture);
                XmlDocument document = new XmlDocument();
                document.PreserveWhitespace = true;
                XmlNode translations = document.CreateElement("translations");
                document.AppendChild(translations);
                // Rows with matching hashes are left out, so a language with nothing outdated
                // still gets a file with an empty translations element.
                foreach (LanguageEditorRowVM row in editor.Rows.Where(r => r.EnglishHash != r.TranslationEnHash))
                {
                    XmlNode text = document.CreateElement("text");
                    translations.AppendChild(text);
                    XmlAttribute idAttribute = document.CreateAttribute("id");
                    // The id is the TextKey member name, not its numeric value.
                    idAttribute.Value = Enum.GetName(typeof(TextKey), row.TextKey);
                    text.Attributes.Append(idAttribute);
                    XmlAttribute hashAttribute = document.CreateAttribute("enHash");
                    hashAttribute.Value = row.EnglishHash.ToString();
                    text.Attributes.Append(hashAttribute);
                    XmlElement english = document.CreateElement("english");
                    english.InnerText = row.OriginalEnglish;
                    text.AppendChild(english);
                    XmlElement translation = document.CreateElement("translation");
                    translation.InnerText = row.Translation;
                    text.AppendChild(translation);
                }
                string fileName = string.Format("missing_{0}.xml", culture.IetfLanguageTag);
                XmlWriterSettings settings = new XmlWriterSettings();
                // Empty IndentChars puts each element on its own line without leading spaces, and
                // NewLineHandling.None writes line breaks inside texts unchanged.
                settings.Indent = true;
                settings.IndentChars = "";
                settings.NewLineHandling = NewLineHandling.None;
                using (XmlWriter writer = XmlWriter.Create(fileName, settings))
                {
                    document.Save(writer);
                }
            }
        }

        /// <summary>
        /// Logs the exception, marks it handled so the application keeps running, and queues an
        /// exception dialog on the DialogStack; any failure while doing so, including a null
        /// _rootVM, is swallowed.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                _log.ErrorFormat(e.Exception.Message);
                _log.ErrorFormat(e.Exception.GetType().FullName);
                _log.ErrorFormat(e.Exception.StackTrace);
                e.Handled = true;
                ExceptionDialogVM dialog = new ExceptionDialogVM(e.Exception, new KeyTextVM(TextKey.UnhandledExceptionMessage), false, true, true);
                _rootVM.DialogStack.Add(dialog);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recent files are persisted before the view model is disposed; without a view model only
        /// the base handler runs.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (_rootVM != null)
            {
                _rootVM.RecentFileProvider.Persist();
                _rootVM.Dispose();
            }
            base.OnExit(e);
        }
    }
}
