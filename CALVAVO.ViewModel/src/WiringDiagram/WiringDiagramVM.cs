using System.Collections.Generic;
using System.Linq;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.WiringDiagram
{
    /// <summary>
    /// The wiring diagram tab: a page for each module of the project, one shown at a time, built
    /// again when the project changes.
    /// </summary>
    public class WiringDiagramVM : ViewModelBase
    {
        private readonly Project _project;
        private IList<WiringDiagramPageVM> _pages;
        private WiringDiagramPageVM _currentPage;

        public WiringDiagramVM(Project project)
        {
            _project = project;
            NextPageCommand = new StandardCommand(() => Turn(1)) { Label = TextVM.FromTextKey(TextKey.MENU_PAGE_NEXT) };
            PreviousPageCommand = new StandardCommand(() => Turn(-1)) { Label = TextVM.FromTextKey(TextKey.MENU_PAGE_PREVIOUS) };
            SelectPageCommand = new StandardCommand<WiringDiagramPageVM>(p => CurrentPage = p);
            MessengerInstance.Register<ModelUpdatedMessage>(this, m => Refresh());
            Refresh();
        }

        public IList<WiringDiagramPageVM> Pages
        {
            get { return _pages; }
            private set { Set(() => Pages, ref _pages, value); }
        }

        public WiringDiagramPageVM CurrentPage
        {
            get { return _currentPage; }
            set { Set(() => CurrentPage, ref _currentPage, value); }
        }

        /// <summary>
        /// Shows the next page; from the last, nothing.
        /// </summary>
        public StandardCommand NextPageCommand { get; private set; }

        /// <summary>
        /// Shows the previous page; from the first, nothing.
        /// </summary>
        public StandardCommand PreviousPageCommand { get; private set; }

        /// <summary>
        /// Shows the page given (the page menu).
        /// </summary>
        public StandardCommand<WiringDiagramPageVM> SelectPageCommand { get; private set; }

        /// <summary>
        /// The pages are made again; the page of the same place stays shown.
        /// </summary>
        private void Refresh()
        {
            int shown = _pages == null ? 0 : _pages.IndexOf(_currentPage);
            Pages = _project.Modules.Select(m => new WiringDiagramPageVM(_project, m)).ToList();
            CurrentPage = Pages[System.Math.Min(System.Math.Max(shown, 0), Pages.Count - 1)];
        }

        private void Turn(int step)
        {
            int index = _pages.IndexOf(_currentPage) + step;
            if (index >= 0 && index < _pages.Count)
            {
                CurrentPage = _pages[index];
            }
        }
    }
}
