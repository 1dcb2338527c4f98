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
using CALVAVO.ViewModel.Functional;
using CALVAVO.ViewModel.Info;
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
            SelectedItems = new SelectedItemsVM(this);

            // The program starts with a new project of the SC26 controllers.
            Model = CreateNewProject(false);
            MessengerInstance.Register<EditTranslationMessage>(this, OnEditTranslation);
            RegisterEditing();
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
        /// The languages that have texts: English first, then the shipped German and those the
        /// language editor saved.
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
                    ReplaceFunctional();
                    ReplaceDiagrams();
                    ReplaceIndustrialEthernet();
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
            MessengerInstance.Unregister(SelectedItems);
            _dialogStack.CollectionChanged -= DialogStack_CollectionChanged;
            if (_deviceVM != null)
            {
                _deviceVM.Dispose();
            }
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
                    _saveFileCommand = new StandardCommand(() => OnSave()) { Label = new KeyTextVM(TextKey.MENU_SAVE) };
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
                    _saveFileAsCommand = new StandardCommand(() => OnSaveAs()) { Label = new KeyTextVM(TextKey.MENU_SAVE_AS) };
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
        /// (which holds the confirmed configuration, not the project), asks for an .xsc. True when
        /// it wrote the file; false when the chooser was cancelled or the file could not be written.
        /// </summary>
        public bool OnSave()
        {
            if (ModelFile == null || !string.Equals(ModelFile.Extension, ".xsc", StringComparison.OrdinalIgnoreCase))
            {
                return OnSaveAs();
            }

            return SaveTo(ModelFile);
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
        /// made, Ethernet off; with the analog input feature on, its settings hold the analog input.
        /// </summary>
        private static Project CreateNewProject(bool sc10)
        {
            CALVAVO.Model.ModuleDescriptor controller = CALVAVO.Model.ModuleDescriptor.Lookup(sc10 ? CALVAVO.Device.ModuleType.SC10_2ro : CALVAVO.Device.ModuleType.SC26_2);
            CALVAVO.Model.Property.Owner properties = Project.DefaultProjectProperties;
            if (CALVAVO.Common.ApplicationSettings.Instance.AnalogInputFeature)
            {
                properties.Add(new CALVAVO.Model.Property.Booleans.HasAnalogInput(false));
            }
            return new Project(properties, controller.CreateDefaultProperties(), Project.DefaultEthernetProperties, true, controller.MasterId);
        }

        /// <summary>
        /// Before the project is replaced: true to go on. Unsaved changes ask save / don't save /
        /// cancel; SAVE saves first (as DeviceManagerVM and SampleProject do) and stops when nothing
        /// was written, CANCEL stops.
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
                    return OnSave();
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

        private bool OnSaveAs()
        {
            FileInfo fileInfo = _dialogProvider.GetSaveFile(_recentFileProvider.LastDirectory, GetFileName());
            return fileInfo != null && SaveTo(fileInfo);
        }

        private bool SaveTo(FileInfo fileInfo)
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
                return false;
            }

            fileInfo.Refresh();
            ModelFile = fileInfo;
            ModelIsSaved = true;
            RecordFile(fileInfo);
            return true;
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
            SelectedItems.SelectedItems.Clear();
            ModelConfirmed = null;
            ModelIsSaved = true;
            IsSC10 = _model != null && _model.MasterId == Communication.ReadModelInformationService.SC10_MASTER_ID;
            ReplaceEquipment();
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
            SendModelUpdated();
        }

        private void ModelItem_Changed(object sender, EventArgs e)
        {
            ModelIsSaved = false;
            SendModelUpdated();
        }

        #endregion Files

        #region Settings and modes

        private bool _isDiagnosticsModeOn;

        /// <summary>
        /// Nothing in the program raises it; App closes the main window when it is raised.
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
        /// The place of the tab shown, numbered as PageEnum; -1 while no tab is shown. The ISD page
        /// follows the chains while it is shown: shown, it takes each chain as it is now.
        /// </summary>
        public int CurrentTabIndex
        {
            get { return _currentTabIndex; }
            set
            {
                if (Set(() => CurrentTabIndex, ref _currentTabIndex, value) && value == (int)PageEnum.ConfigisdPage && _model != null)
                {
                    Enumerable.Range(0, Project.ISD_CHAINS).ToList().ForEach(_model.OnIsdChanged);
                }
            }
        }

        // The view models of the tabs, which HelpProvider compares with CurrentTabSelection's
        // DataContext; null while there is no project.

        /// <summary>
        /// The equipment tab of the project being edited; made anew with each project (the one
        /// before stops following its project).
        /// </summary>
        public CALVAVO.ViewModel.Equipment.EquipmentVM Equipment { get; private set; }

        private void ReplaceEquipment()
        {
            if (Equipment != null)
            {
                Equipment.Cleanup();
            }
            Equipment = _model != null ? new CALVAVO.ViewModel.Equipment.EquipmentVM(_model) : null;
            RaisePropertyChanged(() => Equipment);
        }

        /// <summary>
        /// The functional tab of the project being edited; made anew with each project (the one
        /// before stops following its project).
        /// </summary>
        public FunctionalVM Functional { get; private set; }

        public WiringDiagram.WiringDiagramVM WiringDiagram { get; private set; }

        public LL.LLTableVM LL { get; private set; }

        /// <summary>
        /// The Industrial Ethernet tab of the project being edited, shown while the project's
        /// Ethernet is enabled; made anew with each project.
        /// </summary>
        public IndustrialEthernet.IndustrialEthernetVM IE { get; private set; }

        /// <summary>
        /// The ISD page (ConfigisdPage tab) of the project being edited, shown while the project
        /// has ISD; made anew with each project.
        /// </summary>
        public IsdVM Isd { get; private set; }

        private void ReplaceIndustrialEthernet()
        {
            foreach (ViewModelBase tab in new ViewModelBase[] { IE, Isd }.Where(t => t != null))
            {
                tab.Cleanup();
            }
            IE = _model != null ? new IndustrialEthernet.IndustrialEthernetVM(_model) : null;
            Isd = _model != null ? new IsdVM(_model) : null;
            RaisePropertyChanged(() => IE);
            RaisePropertyChanged(() => Isd);
        }

        /// <summary>
        /// Tells the tables that follow the project (ModelUpdatedMessage) that it changed.
        /// </summary>
        private void SendModelUpdated()
        {
            MessengerInstance.Send(new ModelUpdatedMessage());
        }

        public ConfigurationSummary.ConfigurationSummaryVM ConfigSummary { get; private set; }

        public OffCauseVM OffCause { get; private set; }

        private void ReplaceFunctional()
        {
            if (Functional != null)
            {
                Functional.Cleanup();
            }
            Functional = _model != null ? new FunctionalVM(_model, MessengerInstance) : null;
            RaisePropertyChanged(() => Functional);
        }

        /// <summary>
        /// The wiring diagram, ladder logic, configuration summary and off cause tabs, made anew
        /// with each project (those before stop following their project).
        /// </summary>
        private void ReplaceDiagrams()
        {
            foreach (ViewModelBase tab in new ViewModelBase[] { WiringDiagram, LL, ConfigSummary, OffCause }.Where(t => t != null))
            {
                tab.Cleanup();
            }
            bool any = _model != null;
            WiringDiagram = any ? new WiringDiagram.WiringDiagramVM(_model) : null;
            LL = any ? new LL.LLTableVM(_model) : null;
            ConfigSummary = any ? new ConfigurationSummary.ConfigurationSummaryVM(_model, false) : null;
            OffCause = any ? new OffCauseVM(_model) : null;
            RaisePropertyChanged(() => WiringDiagram);
            RaisePropertyChanged(() => LL);
            RaisePropertyChanged(() => ConfigSummary);
            RaisePropertyChanged(() => OffCause);
        }

        #endregion Tabs

        #region Printing

        private StandardCommand _printCommand;

        /// <summary>
        /// Shows the choice of what to print (PrintSelectionVM), whose view prints it.
        /// </summary>
        public StandardCommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    _printCommand = new StandardCommand(() => ShowDialog(new PrintSelectionVM(this))) { Label = new KeyTextVM(TextKey.MENU_PRINT) };
                }

                return _printCommand;
            }
        }

        #endregion Printing

        #region Selection

        /// <summary>
        /// What is selected, and the info panel that shows it (InfoView). A new project clears it.
        /// </summary>
        public SelectedItemsVM SelectedItems { get; private set; }

        #endregion Selection

        #region Editing

        private void RegisterEditing()
        {
            MessengerInstance.Register<EditObjectMessage>(this, OnEditObject);
            MessengerInstance.Register<InvertedLogicCreatedMessage>(this, m => ShowDialog(new AlertInvertedLogicVM()));
            MessengerInstance.Register<SQSSingleChannelChangeMessage>(this, m => ShowAlert(TextKey.SQS_SINGLECHANNEL_WARNING, TextKey.SQS_SINGLECHANNEL_WARNING_HEADER));
            MessengerInstance.Register<PressControlSQSSelectionChanged>(this, m =>
            {
                if (!m.IsSQSSelected)
                {
                    ShowAlert(TextKey.ALERT_PRESS_CONTROL_SQS_NOT_AVAILABLE, TextKey.ALERT_PRESS_CONTROL_SQS_NOT_AVAILABLE);
                }
            });
        }

        /// <summary>
        /// Opens the properties dialog on the object: an element of the project, the project (its
        /// properties) or its network settings. The dialog edits a copy of the properties; Save
        /// gives the copy to the project, and tells of a changed element name (NameChangeMessage).
        /// </summary>
        private void OnEditObject(EditObjectMessage message)
        {
            Project project = Model;
            var element = message.Item as CALVAVO.Model.Element.Base;
            Dialogs.EditProperties.EditPropertiesVM dialog;
            if (element != null)
            {
                string oldName = element.FullName;
                dialog = new Dialogs.EditProperties.EditPropertiesVM(project, element.Properties.CreateCopy(), edited =>
                {
                    project.UpdateElementProperties(element, edited);
                    if (element.FullName != oldName)
                    {
                        MessengerInstance.Send(new NameChangeMessage(oldName, element.FullName));
                    }
                }, element);
            }
            else if (message.Item == project)
            {
                dialog = new Dialogs.EditProperties.EditPropertiesVM(project, project.ProjectProperties.CreateCopy(), edited =>
                {
                    project.UpdateProjectProperties(edited);
                    WatchItems(new object[] { edited }, true);
                    ModelItem_Changed(project, EventArgs.Empty);
                }, ElementType.ProjectSettings);
            }
            else if (message.Item == project.EthernetProperties)
            {
                dialog = new Dialogs.EditProperties.EditPropertiesVM(project, project.EthernetProperties.CreateCopy(), project.UpdateEthernetProperties, ElementType.Ethernet);
            }
            else
            {
                _log.Warn("Nothing to edit in " + message.Item);
                return;
            }
            ShowDialog(dialog);
        }

        private void ShowAlert(TextKey message, TextKey header)
        {
            ShowDialog(new AlertVM(new KeyTextVM(message)) { HeaderText = new KeyTextVM(header) });
        }

        #endregion Editing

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

        #region Device

        private CALVAVO.ViewModel.Communication.DeviceManagerVM _deviceVM;
        private CALVAVO.ViewModel.Discovery.AvailableControllersVM _availableControllers;
        private bool _allowSystemReset;
        private bool _allowToolBarEthernetOnlyOptions;
        private StandardCommand _systemResetCommand;
        private StandardCommand _availableControllersCommand;
        private StandardCommand _disconnectCommand;
        private StandardCommand _networkSettingsCommand;

        /// <summary>
        /// The controllers: the one connected over USB or the network and the jobs on it. Made on
        /// first use (the toolbar's), which starts looking for USB controllers.
        /// </summary>
        public CALVAVO.ViewModel.Communication.DeviceManagerVM DeviceVM
        {
            get
            {
                if (_deviceVM == null)
                {
                    _deviceVM = new CALVAVO.ViewModel.Communication.DeviceManagerVM();
                }

                return _deviceVM;
            }
        }

        /// <summary>The network settings while they are shown; null otherwise.</summary>
        public NetworkSettingsVM networkVM { get; private set; }

        /// <summary>
        /// Whether a system reset is offered: after a send over the network, whose settings take
        /// effect at the restart. Any change of the USB controllers turns it off.
        /// </summary>
        public bool AllowSystemReset
        {
            get { return _allowSystemReset; }
            set
            {
                Set(() => AllowSystemReset, ref _allowSystemReset, value);
                SystemResetCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Whether the toolbar's network-only options (disconnect) are on: a controller is connected over the network.</summary>
        public bool AllowToolBarEthernetOnlyOptions
        {
            get { return _allowToolBarEthernetOnlyOptions; }
            set
            {
                Set(() => AllowToolBarEthernetOnlyOptions, ref _allowToolBarEthernetOnlyOptions, value);
                DisconnectCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Restarts the connected controller. A network link ends with it, so the program
        /// disconnects; the controller can be connected again once it has restarted.
        /// </summary>
        public StandardCommand SystemResetCommand
        {
            get
            {
                if (_systemResetCommand == null)
                {
                    _systemResetCommand = new StandardCommand(OnSystemReset, () => AllowSystemReset && _deviceVM != null && _deviceVM.Device != null)
                    {
                        Label = new KeyTextVM(TextKey.SERVICETYPE_SYSTEM_RESET)
                    };
                }

                return _systemResetCommand;
            }
        }

        /// <summary>Shows the controllers that can be connected over the network.</summary>
        public StandardCommand AvailableControllersCommand
        {
            get
            {
                if (_availableControllersCommand == null)
                {
                    _availableControllersCommand = new StandardCommand(InvokeAvailableControllersView) { Label = new KeyTextVM(TextKey.CONNECT_CONTROLLER_ON_NETWORK) };
                }

                return _availableControllersCommand;
            }
        }

        public StandardCommand DisconnectCommand
        {
            get
            {
                if (_disconnectCommand == null)
                {
                    _disconnectCommand = new StandardCommand(DisconnectCurrentEthernetConnection, () => AllowToolBarEthernetOnlyOptions) { Label = new KeyTextVM(TextKey.DISCONNECT) };
                }

                return _disconnectCommand;
            }
        }

        /// <summary>Shows the project's network settings.</summary>
        public StandardCommand NetworkSettingsCommand
        {
            get
            {
                if (_networkSettingsCommand == null)
                {
                    _networkSettingsCommand = new StandardCommand(() =>
                    {
                        var settings = new NetworkSettingsVM(Model);
                        settings.RequestClose += (s, e) => networkVM = null;
                        networkVM = settings;
                        settings.Show();
                    }) { Label = new KeyTextVM(TextKey.LABEL_NETWORK_SETTINGS) };
                }

                return _networkSettingsCommand;
            }
        }

        /// <summary>Shows the controllers that can be connected over the network (the list is kept).</summary>
        public void InvokeAvailableControllersView()
        {
            if (_availableControllers == null)
            {
                _availableControllers = new CALVAVO.ViewModel.Discovery.AvailableControllersVM();
            }
            if (!DialogStack.Contains(_availableControllers))
            {
                _availableControllers.Show();
            }
        }

        /// <summary>Drops the controller connected over the network, if any.</summary>
        public void DisconnectCurrentEthernetConnection()
        {
            DeviceVM.DisconnectDeviceInstance();
            AllowToolBarEthernetOnlyOptions = false;
            AllowSystemReset = false;
        }

        /// <summary>
        /// Puts the connected controller's network settings, controller name, passwords and flex
        /// block 1 into the configuration, as a read of the controller gives them (before it is
        /// saved to a file). What cannot be read is left as it is.
        /// </summary>
        public void UpdateBinaryProjectNetworkAndPasswordPayload(BinaryProject binaryProject)
        {
            var device = DeviceVM.Device;
            var network = device.NetworkSettingsReadProperties();
            var name = device.ReadControllerName();
            if (network.Success)
            {
                if (name.Success)
                {
                    network.ReturnValue.EthernetSettings.ControllerName = name.ReturnValue;
                }
                binaryProject.EthernetProperties = network.ReturnValue;
                binaryProject.controllerName = network.ReturnValue.EthernetSettings.ControllerName;
            }
            var passwords = device.PasswordsRead();
            if (passwords.Success)
            {
                binaryProject.SetPassword(passwords.ReturnValue);
            }
            var flexBlock = device.FlexBlocksRead();
            if (flexBlock.Success)
            {
                var block = new CALVAVO.Device.FlexBlock1();
                block.SetBlock1Buffer(flexBlock.ReturnValue.FlexBlock, (uint)Math.Min(flexBlock.ReturnValue.FlexBlock.Length, CALVAVO.Device.FlexBlock1.FLEX_BLOCK_1_SIZE));
                block.ParseBuffer();
                block.SetBlockInfo(flexBlock.ReturnValue.FBlockInfo);
                binaryProject.flexBlock1 = block;
            }
        }

        private int? _tabBeforeLive;

        /// <summary>Live mode went on or off; once it is off, the tab shown before it shows again.</summary>
        public void ToggleLiveMode()
        {
            if (_tabBeforeLive.HasValue && !DeviceVM.IsLiveMode)
            {
                CurrentTabIndex = _tabBeforeLive.Value;
                _tabBeforeLive = null;
            }
            RaisePropertyChanged(() => DeviceVM);
        }

        /// <summary>
        /// Shows the live mode tab (the off causes, whose help is the live mode topic); the tab
        /// shown before comes back when live mode ends.
        /// </summary>
        public void CurrentTabSetToLive()
        {
            _tabBeforeLive = CurrentTabIndex;
            CurrentTabIndex = (int)PageEnum.OffCausePage;
        }

        private void OnSystemReset()
        {
            var device = DeviceVM.Device;
            bool network = DeviceVM.IsEthernetConnection();
            var result = device.SystemReset();
            if (!result.Success)
            {
                ShowDialog(new CommFailureVM(result));
                return;
            }
            AllowSystemReset = false;
            if (network)
            {
                DisconnectCurrentEthernetConnection();
                ShowDialog(new AlertVM(new KeyTextVM(TextKey.CONNECT_AVAILABLE_AFTER_RESTART)));
            }
        }

        #endregion Device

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
        /// True while the device manager simulates the project (a SimulationMonitor); a sample
        /// cannot be opened then. Nothing starts a simulation.
        /// </summary>
        public bool IsSimulationMode
        {
            get { return _deviceVM != null && _deviceVM.IsSimulationMode; }
        }

        /// <summary>
        /// True while the device manager watches the controller in live mode (it holds a
        /// FunctionalMonitor).
        /// </summary>
        public bool IsLiveMode
        {
            get { return _deviceVM != null && _deviceVM.FunctionalMonitor != null; }
        }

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
