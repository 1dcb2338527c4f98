using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Services;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The view model of the main window: the project being edited, the dialogs shown over it and
    /// the user interface language. There is one per program; view models sharing its messenger
    /// find it through Find (ViewModelBase.RootVM).
    /// </summary>
    public class RootVM : ViewModelBase, IDisposable
    {
        #region Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(RootVM));

        /// <summary>
        /// The RootVM of each messenger; a RootVM made later on the same messenger takes the
        /// place of the earlier one.
        /// </summary>
        private static readonly Dictionary<IMessenger, RootVM> _instances = new Dictionary<IMessenger, RootVM>();

        private readonly ISettingsProvider _recentFileProvider;
        private readonly IDialogProvider _dialogProvider;
        private readonly IMessenger _messenger;
        private readonly ObservableCollection<DialogBase> _dialogStack = new ObservableCollection<DialogBase>();
        private CultureInfo _currentLanguage;
        private Project _model;
        private FileInfo _modelFile;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The user interface language starts as the one the settings keep, or English when they
        /// keep none or one that has no texts.
        /// </summary>
        public RootVM(ISettingsProvider recentFileProvider, IDialogProvider dialogProvider)
        {
            _recentFileProvider = recentFileProvider;
            _dialogProvider = dialogProvider;
            _messenger = MessengerInstance;

            _currentLanguage = FindLanguage(_recentFileProvider.Language) ?? Translations.EnglishCulture;
            Translations.CurrentCulture = _currentLanguage;

            _dialogStack.CollectionChanged += DialogStack_CollectionChanged;

            lock (_instances)
            {
                _instances[_messenger] = this;
            }

            MessengerInstance.Register<ShowDialogMessage>(this, OnShowDialog);

            // The program starts with a new project of the SC26 controllers.
            Model = CreateNewProject(false);
            MessengerInstance.Register<EditTranslationMessage>(this, OnEditTranslation);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The dialogs shown, the last on top. A dialog comes on it through a ShowDialogMessage
        /// (ViewModelBase.ShowDialog, DialogBase.Show) or by being added, and goes off it when it
        /// closes (DialogBase.Close) or the stack is cleared.
        /// </summary>
        public ObservableCollection<DialogBase> DialogStack
        {
            get { return _dialogStack; }
        }

        /// <summary>
        /// The language the user interface shows its texts in. Setting it makes it the language of
        /// Translations and of the settings (kept by ISettingsProvider.Persist).
        /// </summary>
        public CultureInfo CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                Translations.CurrentCulture = value;
                _recentFileProvider.Language = value.IetfLanguageTag;
                Set(() => CurrentLanguage, ref _currentLanguage, value);
            }
        }

        /// <summary>
        /// The languages that have texts: English first, then those the language editor saved.
        /// </summary>
        public IEnumerable<CultureInfo> Languages
        {
            get { return Translations.Current.Cultures; }
        }

        /// <summary>
        /// The project being edited; null while there is none.
        /// </summary>
        public Project Model
        {
            get { return _model; }
            set
            {
                Project oldModel = _model;
                if (Set(() => Model, ref _model, value))
                {
                    OnModelReplaced(oldModel);
                }
            }
        }

        /// <summary>
        /// The file the project was opened from or last saved to; null for a project never saved.
        /// </summary>
        public FileInfo ModelFile
        {
            get { return _modelFile; }
            set { Set(() => ModelFile, ref _modelFile, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The RootVM that uses the messenger; null when there is none (or it was disposed).
        /// </summary>
        public static RootVM Find(IMessenger messenger)
        {
            if (messenger == null)
            {
                return null;
            }

            lock (_instances)
            {
                RootVM rootVM;
                return _instances.TryGetValue(messenger, out rootVM) ? rootVM : null;
            }
        }

        /// <summary>
        /// Stops receiving messages; Find no longer gives this RootVM.
        /// </summary>
        public void Dispose()
        {
            lock (_instances)
            {
                RootVM registered;
                if (_instances.TryGetValue(_messenger, out registered) && registered == this)
                {
                    _instances.Remove(_messenger);
                }
            }

            MessengerInstance.Unregister(this);
            _dialogStack.CollectionChanged -= DialogStack_CollectionChanged;
        }

        /// <summary>
        /// The language with texts whose tag (or name) is the one given; null when none is.
        /// </summary>
        private CultureInfo FindLanguage(string languageTag)
        {
            if (string.IsNullOrEmpty(languageTag))
            {
                return null;
            }

            return Languages.FirstOrDefault(l => string.Equals(l.IetfLanguageTag, languageTag, StringComparison.OrdinalIgnoreCase)
                                              || string.Equals(l.Name, languageTag, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Dialogs may be shown from worker threads; the stack changes on the UI thread.
        /// </summary>
        private void OnShowDialog(ShowDialogMessage message)
        {
            if (message.Dialog == null)
            {
                _log.Warn("ShowDialogMessage without a dialog");
                return;
            }

            Invoke(() =>
            {
                if (!_dialogStack.Contains(message.Dialog))
                {
                    _dialogStack.Add(message.Dialog);
                }
            });
        }

        /// <summary>
        /// Each dialog put on the stack, by message or by Add, is watched for closing. A dialog
        /// still on the stack when it is cleared stays watched until it closes; removing it then
        /// does nothing.
        /// </summary>
        private void DialogStack_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (DialogBase dialog in e.NewItems)
                {
                    dialog.RequestClose -= Dialog_RequestClose;
                    dialog.RequestClose += Dialog_RequestClose;
                }
            }

            if (e.OldItems != null)
            {
                foreach (DialogBase dialog in e.OldItems)
                {
                    dialog.RequestClose -= Dialog_RequestClose;
                }
            }
        }

        private void Dialog_RequestClose(object sender, EventArgs e)
        {
            var dialog = (DialogBase)sender;
            dialog.RequestClose -= Dialog_RequestClose;
            Invoke(() => _dialogStack.Remove(dialog));
        }

        #endregion Methods

        #region Files

        private BinaryProject _modelConfirmed;
        private bool _modelIsSaved = true;
        private StandardCommand _newFileCommand;
        private StandardCommand _openFileCommand;
        private StandardCommand _saveFileCommand;
        private StandardCommand _saveFileAsCommand;
        private StandardCommand<FileInfo> _openRecentFileCommand;

        /// <summary>
        /// The recent files and settings kept between runs (App persists them on exit).
        /// </summary>
        public ISettingsProvider RecentFileProvider
        {
            get { return _recentFileProvider; }
        }

        /// <summary>
        /// The file choosers and questions of the desktop.
        /// </summary>
        public IDialogProvider DialogProvider
        {
            get { return _dialogProvider; }
        }

        /// <summary>
        /// The confirmed configuration (.xcc) the project was read from: an opened .xcc, or what a
        /// controller or memory card gave (ModelSetFromBinary); null for a project from an .xsc or
        /// a new one.
        /// </summary>
        public BinaryProject ModelConfirmed
        {
            get { return _modelConfirmed; }
            private set { Set(() => ModelConfirmed, ref _modelConfirmed, value); }
        }

        /// <summary>
        /// False once the project changed since it was set, opened or saved.
        /// </summary>
        public bool ModelIsSaved
        {
            get { return _modelIsSaved; }
            private set { Set(() => ModelIsSaved, ref _modelIsSaved, value); }
        }

        /// <summary>
        /// The recent files, most recent first, for the toolbar's list.
        /// </summary>
        public IEnumerable<FileInfo> RecentFiles
        {
            get { return _recentFileProvider.RecentFiles().ToList(); }
        }

        public StandardCommand NewFileCommand
        {
            get
            {
                if (_newFileCommand == null)
                {
                    _newFileCommand = new StandardCommand(() => OnNewProject(false)) { Label = new KeyTextVM(TextKey.MENU_NEW_PROJECT) };
                }

                return _newFileCommand;
            }
        }

        public StandardCommand OpenFileCommand
        {
            get
            {
                if (_openFileCommand == null)
                {
                    _openFileCommand = new StandardCommand(OnOpen) { Label = new KeyTextVM(TextKey.MENU_OPEN_PROJECT) };
                }

                return _openFileCommand;
            }
        }

        /// <summary>
        /// Saves the project to its file, or asks for one (see OnSave).
        /// </summary>
        public StandardCommand SaveFileCommand
        {
            get
            {
                if (_saveFileCommand == null)
                {
                    _saveFileCommand = new StandardCommand(OnSave) { Label = new KeyTextVM(TextKey.MENU_SAVE) };
                }

                return _saveFileCommand;
            }
        }

        public StandardCommand SaveFileAsCommand
        {
            get
            {
                if (_saveFileAsCommand == null)
                {
                    _saveFileAsCommand = new StandardCommand(OnSaveAs) { Label = new KeyTextVM(TextKey.MENU_SAVE_AS) };
                }

                return _saveFileAsCommand;
            }
        }

        /// <summary>
        /// Opens the recent file given as the parameter.
        /// </summary>
        public StandardCommand<FileInfo> OpenRecentFileCommand
        {
            get
            {
                if (_openRecentFileCommand == null)
                {
                    _openRecentFileCommand = new StandardCommand<FileInfo>(f => OnOpenFile(f, true)) { Label = new KeyTextVM(TextKey.MENU_RECENT_FILES) };
                }

                return _openRecentFileCommand;
            }
        }

        /// <summary>
        /// Replaces the project by a new one: the model's default project with the controller of
        /// the SC10 family (SC10-2ro) when sc10 is true, else of the SC26 family (SC26-2), as the
        /// program starts with. Unsaved changes are asked about first.
        /// </summary>
        public void OnNewProject(bool sc10)
        {
            if (!AskToSaveChanges())
            {
                return;
            }

            Model = CreateNewProject(sc10);
            ModelFile = null;
        }

        /// <summary>
        /// Opens a project file: a confirmed configuration (.xcc) through BinaryProject, becoming
        /// ModelConfirmed too, any other file as an .xsc. With askToSave (a file dropped on the
        /// window or chosen while the program runs) unsaved changes are asked about first; the
        /// file named on the command line is opened at start, when there is nothing to lose.
        /// </summary>
        public void OnOpenFile(FileInfo fileInfo, bool askToSave)
        {
            if (askToSave && !AskToSaveChanges())
            {
                return;
            }

            if (!fileInfo.Exists)
            {
                ShowDialog(new AlertVM(new KeyTextVM(TextKey.ALERT_FILE_DELETED)));
                return;
            }

            try
            {
                if (string.Equals(fileInfo.Extension, ".xcc", StringComparison.OrdinalIgnoreCase))
                {
                    BinaryProject binaryProject;
                    if (!BinaryProject.TryReadFromFile(fileInfo, out binaryProject))
                    {
                        ShowDialog(new AlertVM(new KeyTextVM(TextKey.ALERT_INCORRECT_FILE_FORMAT)));
                        return;
                    }

                    // The network settings are those the .xcc keeps beside the configuration.
                    ModelSetFromBinary(binaryProject, binaryProject.EthernetProperties, false);
                }
                else
                {
                    Model = new XmlProject(fileInfo).ToProject(new XMLConfigurationReader());
                }
            }
            catch (Exception ex)
            {
                _log.Error("Opening " + fileInfo.FullName, ex);
                ShowDialog(new ExceptionDialogVM(ex, new KeyTextVM(TextKey.EXCEPTION_LOADFILE_MESSAGE), true, false));
                return;
            }

            ModelFile = fileInfo;
            RecordFile(fileInfo);
        }

        /// <summary>
        /// Makes the project the one a confirmed configuration holds, with the network settings
        /// given (null keeps those of the configuration's XML); the configuration becomes
        /// ModelConfirmed. The project has no file then: callers that keep the project's file set
        /// ModelFile back afterwards. DeviceManagerVM passes readFromMemoryCard true after reading
        /// an XM card; the project is set the same way either way.
        /// </summary>
        public void ModelSetFromBinary(BinaryProject binaryProject, CALVAVO.Model.Property.Owner ethernetProps, bool readFromMemoryCard)
        {
            Project model = binaryProject.ToXml().ToProject((projectProperties, controllerProperties, ethernetProperties, autoCreateSafetyOutputs) =>
                new Project(projectProperties, controllerProperties, ethernetProps ?? ethernetProperties, autoCreateSafetyOutputs,
                    CALVAVO.Model.ModuleDescriptor.Lookup(controllerProperties.ModuleType.Value).MasterId));
            Model = model;
            ModelConfirmed = binaryProject;
            ModelFile = null;
        }

        /// <summary>
        /// Saves the project to its file (.xsc). A project with no file, or read from an .xcc
        /// (which holds the confirmed configuration, not the project), asks for an .xsc.
        /// </summary>
        public void OnSave()
        {
            if (ModelFile == null || !string.Equals(ModelFile.Extension, ".xsc", StringComparison.OrdinalIgnoreCase))
            {
                OnSaveAs();
                return;
            }

            SaveTo(ModelFile);
        }

        /// <summary>
        /// The name a save of the project or of its confirmed configuration suggests: the
        /// project file's name without its extension, empty for a project with no file.
        /// </summary>
        public string GetFileName()
        {
            return ModelFile == null ? string.Empty : Path.GetFileNameWithoutExtension(ModelFile.Name);
        }

        /// <summary>
        /// Writes a confirmed configuration (.xcc) to the file and records it in the recent files.
        /// </summary>
        public void WriteConfirmedConfig(BinaryProject binaryProject, FileInfo fileInfo)
        {
            binaryProject.WriteToFile(fileInfo);
            RecordFile(fileInfo);
        }

        /// <summary>
        /// The model's default project with the controller of the family: its safety outputs
        /// made, Ethernet off.
        /// </summary>
        private static Project CreateNewProject(bool sc10)
        {
            CALVAVO.Model.ModuleDescriptor controller = CALVAVO.Model.ModuleDescriptor.Lookup(sc10 ? CALVAVO.Device.ModuleType.SC10_2ro : CALVAVO.Device.ModuleType.SC26_2);
            return new Project(Project.DefaultProjectProperties, controller.CreateDefaultProperties(), Project.DefaultEthernetProperties, true, controller.MasterId);
        }

        /// <summary>
        /// Before the project is replaced: true to go on. Unsaved changes ask save / don't save /
        /// cancel; SAVE saves first (as DeviceManagerVM and SampleProject do), CANCEL stops.
        /// </summary>
        private bool AskToSaveChanges()
        {
            if (ModelIsSaved)
            {
                return true;
            }

            switch (_dialogProvider.AskSaveDontCancel())
            {
                case SaveCancelResult.SAVE:
                    OnSave();
                    return true;
                case SaveCancelResult.DONT_SAVE:
                    return true;
                default:
                    return false;
            }
        }

        private void OnOpen()
        {
            FileInfo fileInfo = _dialogProvider.GetOpenFile(_recentFileProvider.LastDirectory);
            if (fileInfo != null)
            {
                OnOpenFile(fileInfo, true);
            }
        }

        private void OnSaveAs()
        {
            FileInfo fileInfo = _dialogProvider.GetSaveFile(_recentFileProvider.LastDirectory, GetFileName());
            if (fileInfo != null)
            {
                SaveTo(fileInfo);
            }
        }

        private void SaveTo(FileInfo fileInfo)
        {
            try
            {
                using (FileStream stream = File.Create(fileInfo.FullName))
                {
                    new XmlProject(Model).CopyToStream(stream);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Saving " + fileInfo.FullName, ex);
                ShowDialog(new ExceptionDialogVM(ex, new KeyTextVM(TextKey.ALERT_FILE_CANNOT_BE_SAVED), true, false));
                return;
            }

            fileInfo.Refresh();
            ModelFile = fileInfo;
            ModelIsSaved = true;
            RecordFile(fileInfo);
        }

        /// <summary>
        /// Puts the file first in the recent files; its folder is where the next chooser opens.
        /// </summary>
        private void RecordFile(FileInfo fileInfo)
        {
            _recentFileProvider.RecordFile(fileInfo);
            _recentFileProvider.LastDirectory = fileInfo.Directory;
            RaisePropertyChanged(() => RecentFiles);
        }

        /// <summary>
        /// A project just set has no changes and no confirmed configuration of its own yet (the
        /// callers that have one set ModelConfirmed after it). Its changes are watched: its
        /// collections, its elements' Updated and the properties of the project, its network
        /// settings and its modules.
        /// </summary>
        private void OnModelReplaced(Project oldModel)
        {
            WatchModel(oldModel, false);
            WatchModel(_model, true);
            ModelConfirmed = null;
            ModelIsSaved = true;
            IsSC10 = _model != null && _model.MasterId == 4;
        }

        private void WatchModel(Project model, bool watch)
        {
            if (model == null)
            {
                return;
            }

            var collections = new INotifyCollectionChanged[]
            {
                model.Modules, model.Inputs, model.SafetyOutputs, model.StatusOutputs, model.VirtualStatusOutputs,
                model.VirtualNonSafetyInputs, model.FunctionBlocks, model.FunctionalPages, model.FunctionalConnections
            };
            foreach (INotifyCollectionChanged collection in collections)
            {
                collection.CollectionChanged -= ModelCollection_CollectionChanged;
                if (watch)
                {
                    collection.CollectionChanged += ModelCollection_CollectionChanged;
                }
            }

            WatchItems(model.Elements.Cast<object>().Concat(model.Modules).Concat(new[] { model.ProjectProperties, model.EthernetProperties }), watch);
        }

        /// <summary>
        /// Watches elements (Updated), modules and property owners (each property's PropertyChanged).
        /// </summary>
        private void WatchItems(IEnumerable<object> items, bool watch)
        {
            foreach (object item in items)
            {
                var element = item as CALVAVO.Model.Element.Base;
                if (element != null)
                {
                    element.Updated -= ModelItem_Changed;
                    if (watch)
                    {
                        element.Updated += ModelItem_Changed;
                    }
                    continue;
                }

                var module = item as Module;
                var owner = module != null ? module.Properties : item as CALVAVO.Model.Property.Owner;
                if (owner != null)
                {
                    foreach (CALVAVO.Model.Property.Base property in owner)
                    {
                        property.PropertyChanged -= ModelItem_Changed;
                        if (watch)
                        {
                            property.PropertyChanged += ModelItem_Changed;
                        }
                    }
                }
            }
        }

        private void ModelCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                WatchItems(e.OldItems.Cast<object>(), false);
            }
            if (e.NewItems != null)
            {
                WatchItems(e.NewItems.Cast<object>(), true);
            }
            ModelIsSaved = false;
        }

        private void ModelItem_Changed(object sender, EventArgs e)
        {
            ModelIsSaved = false;
        }

        #endregion Files

        #region Settings and modes

        private bool _isDiagnosticsModeOn;

        /// <summary>
        /// Nothing in the program raises it yet; App closes the main window when it is raised.
        /// </summary>
        public event EventHandler ShutDownApplication;

        /// <summary>
        /// Whether the analog input feature is on; kept in ApplicationSettings (saved by
        /// ApplicationSettings.SaveInstance). The toolbar learns of a change through
        /// UpdateToolBarDisplay.
        /// </summary>
        public bool AnalogInputFeature
        {
            get { return CALVAVO.Common.ApplicationSettings.Instance.AnalogInputFeature; }
            set { CALVAVO.Common.ApplicationSettings.Instance.AnalogInputFeature = value; }
        }

        /// <summary>
        /// Diagnostics mode, turned on and off by the main window's Ctrl+Alt+D and Ctrl+Alt+X.
        /// </summary>
        public bool IsDiagnosticsModeOn
        {
            get { return _isDiagnosticsModeOn; }
            set { Set(() => IsDiagnosticsModeOn, ref _isDiagnosticsModeOn, value); }
        }

        /// <summary>
        /// Tells the toolbar to read the settings it shows again.
        /// </summary>
        public void UpdateToolBarDisplay()
        {
            RaisePropertyChanged(() => AnalogInputFeature);
        }

        #endregion Settings and modes

        #region Tabs

        // Kept as object so that RootVM loads where WPF is absent (tests under Mono).
        private object _currentTabSelection;
        private int _currentTabIndex = -1;

        /// <summary>
        /// The tab shown in the main window (RootView's selected TabItem); its DataContext is the
        /// view model of the tab. Null while no tab is shown.
        /// </summary>
        public System.Windows.FrameworkElement CurrentTabSelection
        {
            get { return (System.Windows.FrameworkElement)_currentTabSelection; }
            set { Set(() => CurrentTabSelection, ref _currentTabSelection, value); }
        }

        /// <summary>
        /// The place of the tab shown, numbered as PageEnum; -1 while no tab is shown.
        /// </summary>
        public int CurrentTabIndex
        {
            get { return _currentTabIndex; }
            set { Set(() => CurrentTabIndex, ref _currentTabIndex, value); }
        }

        // The view models of the tabs, which HelpProvider compares with CurrentTabSelection's
        // DataContext. Null until the tabs come (each takes its own view model type then).

        public ViewModelBase Equipment { get; private set; }

        public ViewModelBase Functional { get; private set; }

        public ViewModelBase WiringDiagram { get; private set; }

        public ViewModelBase LL { get; private set; }

        public ViewModelBase IE { get; private set; }

        public ViewModelBase ConfigSummary { get; private set; }

        public ViewModelBase OffCause { get; private set; }

        #endregion Tabs

        #region Languages

        /// <summary>
        /// A text chosen for editing (TranslatedText's "Edit" menu): the language editor of the
        /// user interface language opens as a dialog on that text.
        /// </summary>
        private void OnEditTranslation(EditTranslationMessage message)
        {
            LanguageEditorVM editor = new LanguageEditorVM(this, CurrentLanguage);
            editor.SelectedRow = editor.Rows.FirstOrDefault(r => r.TextKey == message.TextKey);
            editor.Show();
        }

        #endregion Languages

        #region Help and samples

        private string _sampleProjectPath;
        private bool _isSC10;
        private HelpProvider _helpProvider;
        private StandardCommand _helpCommand;

        /// <summary>
        /// Opens the manual on the topic of the tab shown (the toolbar's help button).
        /// </summary>
        public StandardCommand HelpCommand
        {
            get
            {
                if (_helpCommand == null)
                {
                    _helpCommand = new StandardCommand(OnHelp) { Label = new KeyTextVM(TextKey.MENU_HELP) };
                }

                return _helpCommand;
            }
        }

        /// <summary>
        /// True while the project is simulated; a sample cannot be opened then. Nothing turns it on
        /// yet.
        /// </summary>
        public bool IsSimulationMode { get; private set; }

        /// <summary>
        /// Where the sample project shown came from, below the samples (folder\name).
        /// </summary>
        public string SampleProjectPath
        {
            get { return _sampleProjectPath; }
            set { Set(() => SampleProjectPath, ref _sampleProjectPath, value); }
        }

        /// <summary>
        /// True when the project is for the SC10 controllers (master id 4); it picks their help
        /// topics and device options.
        /// </summary>
        public bool IsSC10
        {
            get { return _isSC10; }
            set { Set(() => IsSC10, ref _isSC10, value); }
        }

        /// <summary>
        /// Opens the manual on a topic.
        /// </summary>
        public void ShowHelp(HelpTopic helpTopic)
        {
            HelpProvider.ShowHelp(helpTopic);
        }

        /// <summary>
        /// Opens the manual on the topic of an element type.
        /// </summary>
        public void ShowHelp(ElementType elementType)
        {
            HelpProvider.ShowHelp(elementType);
        }

        private HelpProvider HelpProvider
        {
            get
            {
                if (_helpProvider == null)
                {
                    _helpProvider = new HelpProvider(this);
                }

                return _helpProvider;
            }
        }

        private void OnHelp()
        {
            HelpProvider.OnHelp();
        }

        #endregion Help and samples
    }
}
