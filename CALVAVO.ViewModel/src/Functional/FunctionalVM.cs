/*
 * Keeps one view model per functional page of the project, in the project's order, and tracks
 * which page is shown. It listens to the project's page list and, through SyncPages, adds, moves
 * and removes page view models to match; when the shown page disappears it picks a neighbour. It
 * also listens to the shown page's visible locations, because whether a page can be deleted
 * depends on them. After each of these changes it re-queries every command's CanExecute. A new
 * block adder is made for each page that becomes the one shown.
 */
namespace CALVAVO.ViewModel.Functional
{
    #region Using Directives

    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Messaging;
    using CALVAVO.Language;
    using CALVAVO.Model;
    using CALVAVO.ViewModel.Command;
    using CALVAVO.ViewModel.Text;

    #endregion

    /// <summary>
    /// The functional tab: the project's pages (Pages, one FunctionalPageVM each, in the
    /// project's order), the page shown (CurrentPage), the page menu's commands and the adding
    /// of blocks to the page shown (AddFunctionalElement).
    /// </summary>
    public class FunctionalVM : ViewModelBase
    {
        #region Fields

        private readonly Project _project;
        private readonly ObservableCollection<FunctionalPageVM> _pages = new ObservableCollection<FunctionalPageVM>();
        private FunctionalPageVM _currentPage;
        private AddFunctionalElementVM _addFunctionalElement;
        private StandardCommand _addPageCommand;
        private StandardCommand _deletePageCommand;
        private StandardCommand _nextPageCommand;
        private StandardCommand _previousPageCommand;

        #endregion Fields

        #region Constructors

        /// <summary>The tab's view models share the messenger given (null: the default one).</summary>
        public FunctionalVM(Project project, IMessenger messenger)
        {
            // The messenger must be set before SyncPages so that the page view models and the
            // adder are built with it.
            if (messenger != null)
            {
                MessengerInstance = messenger;
            }
            _project = project;
            // Subscribing before the first sync means no later page change is missed. CurrentPage
            // becomes the first page, or null when the project has none.
            _project.FunctionalPages.CollectionChanged += FunctionalPages_CollectionChanged;
            SyncPages();
            CurrentPage = _pages.FirstOrDefault();
        }

        #endregion Constructors

        #region Properties

        public ObservableCollection<FunctionalPageVM> Pages
        {
            get { return _pages; }
        }

        /// <summary>The page shown; adding blocks goes to it.</summary>
        public FunctionalPageVM CurrentPage
        {
            get { return _currentPage; }
            set
            {
                // Unsubscribing before Set and resubscribing after keeps exactly one handler on
                // the shown page, even when the same page is set again.
                if (_currentPage != null)
                {
                    _currentPage.FunctionalLocationsVisible.CollectionChanged -= CurrentPage_ItemsChanged;
                }
                // Set returns true only for a real change, so a new adder is made only when
                // another page is shown, and none is made without a page.
                if (Set(() => CurrentPage, ref _currentPage, value))
                {
                    AddFunctionalElement = value != null ? new AddFunctionalElementVM(_project, value.Page, 1, 0, MessengerInstance) : null;
                }
                if (_currentPage != null)
                {
                    _currentPage.FunctionalLocationsVisible.CollectionChanged += CurrentPage_ItemsChanged;
                }
                UpdateCommands();
            }
        }

        /// <summary>Adds blocks to the page shown, from the top of its first block column on.</summary>
        public AddFunctionalElementVM AddFunctionalElement
        {
            get { return _addFunctionalElement; }
            private set { Set(() => AddFunctionalElement, ref _addFunctionalElement, value); }
        }

        /// <summary>Adds a page after the others and shows it.</summary>
        public ICommand AddPageCommand
        {
            get
            {
                if (_addPageCommand == null)
                {
                    _addPageCommand = new StandardCommand(() =>
                    {
                        Model.Functional.Page page = _project.AddFunctionalPage();
                        // AddFunctionalPage changes FunctionalPages, whose handler has already run
                        // SyncPages, so the page view model exists; First throws if it doesn't.
                        CurrentPage = _pages.First(p => p.Page == page);
                    }) { Label = TextVM.FromTextKey(TextKey.MENU_PAGE_NEW) };
                }
                return _addPageCommand;
            }
        }

        /// <summary>Deletes the page shown, while nothing stands on it and it is not the only page.</summary>
        public ICommand DeletePageCommand
        {
            get
            {
                if (_deletePageCommand == null)
                {
                    // The handler of the page list, not this command, picks the next page to show.
                    _deletePageCommand = new StandardCommand(
                        () => _project.DeleteFunctionalPage(_currentPage.Page),
                        () => _currentPage != null && _pages.Count > 1 && _currentPage.FunctionalLocationsVisible.Count == 0)
                        { Label = TextVM.FromTextKey(TextKey.MENU_PAGE_DELETE) };
                }
                return _deletePageCommand;
            }
        }

        public ICommand NextPageCommand
        {
            get
            {
                if (_nextPageCommand == null)
                {
                    // With no page shown, CurrentIndex is -1, so Next goes to the first page and
                    // Previous stays disabled.
                    _nextPageCommand = new StandardCommand(() => CurrentPage = _pages[CurrentIndex + 1], () => CurrentIndex + 1 < _pages.Count)
                        { Label = TextVM.FromTextKey(TextKey.MENU_PAGE_NEXT) };
                }
                return _nextPageCommand;
            }
        }

        public ICommand PreviousPageCommand
        {
            get
            {
                if (_previousPageCommand == null)
                {
                    _previousPageCommand = new StandardCommand(() => CurrentPage = _pages[CurrentIndex - 1], () => CurrentIndex > 0)
                        { Label = TextVM.FromTextKey(TextKey.MENU_PAGE_PREVIOUS) };
                }
                return _previousPageCommand;
            }
        }

        private int CurrentIndex
        {
            get { return _pages.IndexOf(_currentPage); }
        }

        #endregion Properties

        #region Methods

        /// <summary>Stops following the project, with every page.</summary>
        public override void Cleanup()
        {
            _project.FunctionalPages.CollectionChanged -= FunctionalPages_CollectionChanged;
            foreach (FunctionalPageVM page in _pages)
            {
                page.Cleanup();
            }
            base.Cleanup();
        }

        /// <summary>One page view model per project page, in order; those of pages removed stop following the project.</summary>
        private void SyncPages()
        {
            // Pages gone from the project are removed and cleaned up first. The loop runs over a
            // copy taken with ToArray because _pages changes inside it.
            foreach (FunctionalPageVM page in _pages.Where(p => !_project.FunctionalPages.Contains(p.Page)).ToArray())
            {
                page.Cleanup();
                _pages.Remove(page);
            }
            // Then each project page is inserted or moved to its index. Positions below the index
            // already match, so a move never disturbs them. Example: view models [A, C] and
            // project [A, B, C] insert B at 1.
            for (int index = 0; index < _project.FunctionalPages.Count; index++)
            {
                Model.Functional.Page page = _project.FunctionalPages[index];
                FunctionalPageVM pageVM = _pages.FirstOrDefault(p => p.Page == page);
                if (pageVM == null)
                {
                    _pages.Insert(index, new FunctionalPageVM(_project, page, MessengerInstance));
                }
                else if (_pages.IndexOf(pageVM) != index)
                {
                    _pages.Move(_pages.IndexOf(pageVM), index);
                }
            }
        }

        private void FunctionalPages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The index is taken before syncing, while the shown page is still in the list.
            int index = CurrentIndex;
            SyncPages();
            if (!_pages.Contains(_currentPage))
            {
                // The page before the old index is chosen, or else the first one. Example: with
                // pages A, B, C and B shown at 1, deleting B leaves 2 pages, and Min(1, 2) - 1 = 0
                // gives A. With A shown at 0, Max(0, -1) gives the new first page.
                CurrentPage = _pages.Count > 0 ? _pages[System.Math.Max(0, System.Math.Min(index, _pages.Count) - 1)] : null;
            }
            UpdateCommands();
        }

        private void CurrentPage_ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCommands();
        }

        /// <summary>
        /// Reading the command properties creates them on first use, so none of them is null here.
        /// </summary>
        private void UpdateCommands()
        {
            ((StandardCommand)DeletePageCommand).RaiseCanExecuteChanged();
            ((StandardCommand)NextPageCommand).RaiseCanExecuteChanged();
            ((StandardCommand)PreviousPageCommand).RaiseCanExecuteChanged();
            if (_addFunctionalElement != null)
            {
                foreach (StandardCommand command in _addFunctionalElement.AddCommands)
                {
                    command.RaiseCanExecuteChanged();
                }
            }
        }

        #endregion Methods
    }
}
