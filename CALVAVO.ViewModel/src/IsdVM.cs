/*
 * Splits the project's ISD chains into fixed pages of two and tracks which page is shown. Back and
 * forward commands are enabled from the shown page's position in the list, and a print command
 * lays out a summary of that page's chains. Model updates re-raise IsVisible, which is recomputed
 * from the project on each read. Live-mode hookup, stop and cleanup are forwarded to every page.
 * Small view models follow for one device of a chain summary and its status bits.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The ISD page (RootVM.Isd, the ConfigisdPage tab): the project's ISD chains two to a page
    /// (IsdPageVM), the page shown, and the print of its chains' summary. It shows while the project
    /// has ISD; in live mode each page shows its chains' status (SetLiveModeService, StopListen).
    /// </summary>
    public class IsdVM : ViewModelBase
    {
        /// <summary>
        /// Project.ISD_CHAINS is divided by this with integer division, so the chain count is
        /// expected to be a multiple of it. A remainder chain would get no page.
        /// </summary>
        private const int CHAINS_PER_PAGE = 2;

        private readonly Project _project;
        private readonly List<IsdPageVM> _pages;
        private IsdPageVM _CurrentPage;
        private StandardCommand _BackCommand;
        private StandardCommand _ForwardCommand;
        private StandardCommand<IsdPageVM> _ShowPageCommand;
        private StandardCommand _PrintCommand;

        public IsdVM(Project project)
        {
            _project = project;
            // Page index p covers chains 2p and 2p+1 and shows the number p+1. For example, index
            // 1 gets chains 2 and 3 and the number 2.
            _pages = Enumerable.Range(0, Project.ISD_CHAINS / CHAINS_PER_PAGE)
                .Select(page => new IsdPageVM(project, this, page * CHAINS_PER_PAGE, page * CHAINS_PER_PAGE + 1, page + 1))
                .ToList();
            // Needs at least one page, so ISD_CHAINS must be at least 2. The field is set directly
            // so that no change notification or command refresh runs during construction.
            _CurrentPage = _pages[0];
            // IsVisible has no stored value, so every model update re-raises it and the binding
            // re-reads HasISDInput.
            MessengerInstance.Register<ModelUpdatedMessage>(this, m => RaisePropertyChanged(() => IsVisible));
        }

        public bool IsVisible
        {
            get { return _project.HasISDInput(); }
        }

        public IList<IsdPageVM> Pages
        {
            get { return _pages; }
        }

        public IsdPageVM CurrentPage
        {
            get { return _CurrentPage; }
            set
            {
                // Set returns true only when the value actually changed. Only then do Back and
                // Forward, whose enabling depends on the page's position, get refreshed.
                if (Set(() => CurrentPage, ref _CurrentPage, value))
                {
                    BackCommand.RaiseCanExecuteChanged();
                    ForwardCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public StandardCommand BackCommand
        {
            get
            {
                if (_BackCommand == null)
                {
                    // Moves one index back. It is enabled only while the shown page is not the
                    // first one.
                    _BackCommand = new StandardCommand(() => CurrentPage = _pages[_pages.IndexOf(_CurrentPage) - 1], () => _pages.IndexOf(_CurrentPage) > 0);
                }
                return _BackCommand;
            }
        }

        public StandardCommand ForwardCommand
        {
            get
            {
                if (_ForwardCommand == null)
                {
                    // Enabled only while the shown page is not the last. For example, with 4
                    // pages, index 3 fails 3 < 3.
                    _ForwardCommand = new StandardCommand(() => CurrentPage = _pages[_pages.IndexOf(_CurrentPage) + 1], () => _pages.IndexOf(_CurrentPage) < _pages.Count - 1);
                }
                return _ForwardCommand;
            }
        }

        /// <summary>Shows the page given as the parameter (the page menu).</summary>
        public StandardCommand<IsdPageVM> ShowPageCommand
        {
            get
            {
                if (_ShowPageCommand == null)
                {
                    // Expects one of Pages, because Back, Forward and Print all locate the shown
                    // page with IndexOf.
                    _ShowPageCommand = new StandardCommand<IsdPageVM>(page => CurrentPage = page);
                }
                return _ShowPageCommand;
            }
        }

        /// <summary>Prints the summary of the chains of the page shown (IsdSummaryPrintVM).</summary>
        public StandardCommand PrintCommand
        {
            get
            {
                if (_PrintCommand == null)
                {
                    _PrintCommand = new StandardCommand(Print) { Label = new KeyTextVM(TextKey.MENU_PRINT) };
                }
                return _PrintCommand;
            }
        }

        public void SetLiveModeService(CALVAVO.Model.Services.LiveMonitorService service)
        {
            // Each page starts listening for its own chains' status from the same service.
            _pages.ForEach(page => page.SetLiveModeService(service));
        }

        public void StopListen()
        {
            _pages.ForEach(page => page.StopListen());
        }

        public override void Cleanup()
        {
            // The pages are cleaned up before the base class cleans up this view model.
            _pages.ForEach(page => page.Cleanup());
            base.Cleanup();
        }

        /// <summary>
        /// The summary is drawn by its DataTemplate (App's resources) on the printer's page.
        /// </summary>
        private void Print()
        {
            var dialog = new System.Windows.Controls.PrintDialog();
            // ShowDialog returns bool?, so both cancel (false) and no result (null) stop the
            // print.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            // This uses the same formula as the page constructor, so the print covers the chains
            // shown. For example, page index 2 prints chains 4 and 5.
            int first = _pages.IndexOf(_CurrentPage) * CHAINS_PER_PAGE;
            var content = new System.Windows.Controls.ContentControl { Content = new IsdSummaryPrintVM(_project, first, first + 1) };
            var size = new System.Windows.Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
            // The ContentControl never enters a window, so WPF gives it no layout of its own.
            // Measure and Arrange to the printable area must run before PrintVisual, or it prints
            // with no size.
            content.Measure(size);
            content.Arrange(new System.Windows.Rect(size));
            // "ISD" is the job description the print queue shows.
            dialog.PrintVisual(content, "ISD");
        }
    }

    /// <summary>How a device of an ISD chain summary prints, the chain's two ends included.</summary>
    public enum IsdTypeExtended
    {
        XS_26_CONTROLLER,
        SC_10_CONTROLLER,
        END_CAP,
        CONNECTION_BOX,
        DOOR_SWITCH,
        E_STOP
    }

    /// <summary>A device of an ISD chain on the ISD page, with its live status bits.</summary>
    public class IsdSummaryItem : ViewModelBase
    {
        private string _Name;
        private IsdNodeType _Type;
        private bool _On;
        private bool _Reset;
        private bool _Marginal;
        private bool _Warning;
        private bool _Fault;
        private bool _ActuatorDetected;

        /// <summary>
        /// The status bits start false until live data sets them.
        /// </summary>
        public IsdSummaryItem(string name, IsdNodeType type)
        {
            _Name = name;
            _Type = type;
        }

        public string Name { get { return _Name; } set { Set(() => Name, ref _Name, value); } }

        public IsdNodeType Type { get { return _Type; } set { Set(() => Type, ref _Type, value); } }

        /// <summary>
        /// Like every property here, the setter raises PropertyChanged only when the value changes.
        /// </summary>
        public bool On { get { return _On; } set { Set(() => On, ref _On, value); } }

        public bool Reset { get { return _Reset; } set { Set(() => Reset, ref _Reset, value); } }

        public bool Marginal { get { return _Marginal; } set { Set(() => Marginal, ref _Marginal, value); } }

        public bool Warning { get { return _Warning; } set { Set(() => Warning, ref _Warning, value); } }

        public bool Fault { get { return _Fault; } set { Set(() => Fault, ref _Fault, value); } }

        public bool ActuatorDetected { get { return _ActuatorDetected; } set { Set(() => ActuatorDetected, ref _ActuatorDetected, value); } }
    }
}
