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
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Messages;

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
            set { Set(() => Model, ref _model, value); }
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
    }
}
