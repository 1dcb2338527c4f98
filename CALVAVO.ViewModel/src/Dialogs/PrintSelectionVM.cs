using System;
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Language;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.ConfigurationSummary;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// Chooses the parts of the project to print. The view prints the document (CreateDocument)
    /// through WPF's PrintDialog, then closes the dialog.
    /// </summary>
    public class PrintSelectionVM : DialogBase
    {
        public PrintSelectionVM(RootVM root)
        {
            Title = new StringTextVM(root.Model.ProjectName);
            Parts = new List<PrintPartVM>
            {
                new PrintPartVM(TextKey.TAB_EQUIPMENT, () => new[] { new PrintImagePageVM(TextVM.FromTextKey(TextKey.TAB_EQUIPMENT), root.Equipment) }),
                new PrintPartVM(TextKey.TAB_FUNCTION_VIEW, () => new[] { new PrintImagePageVM(TextVM.FromTextKey(TextKey.TAB_FUNCTION_VIEW), root.Functional) }),
                new PrintPartVM(TextKey.TAB_WIRING_DIAGRAM, () => root.WiringDiagram.Pages.Select(p => new PrintImagePageVM(p.Title, p))),
                new PrintPartVM(TextKey.TAB_LADDER_LOGIC, () => new[] { new PrintImagePageVM(TextVM.FromTextKey(TextKey.TAB_LADDER_LOGIC), root.LL) }),
                new PrintPartVM(TextKey.TAB_CONFIGURATION_SUMMARY, () => new[] { new PrintPageVM(TextVM.FromTextKey(TextKey.TAB_CONFIGURATION_SUMMARY), new ConfigurationSummaryVM(root.Model, true)) })
            };
        }

        /// <summary>
        /// The name of the print job: the project's name.
        /// </summary>
        public TextVM Title { get; private set; }

        /// <summary>
        /// The parts, in the order they are printed; each is chosen at first.
        /// </summary>
        public IList<PrintPartVM> Parts { get; private set; }

        /// <summary>
        /// The pages of the parts chosen.
        /// </summary>
        public IList<PrintPageVM> CreateDocument()
        {
            return Parts.Where(p => p.IsSelected).SelectMany(p => p.CreatePages()).ToList();
        }
    }

    /// <summary>
    /// A part of the project that can be printed, with the pages it gives.
    /// </summary>
    public class PrintPartVM : ViewModelBase
    {
        private readonly Func<IEnumerable<PrintPageVM>> _createPages;
        private bool _isSelected = true;

        public PrintPartVM(TextKey label, Func<IEnumerable<PrintPageVM>> createPages)
        {
            Label = TextVM.FromTextKey(label);
            _createPages = createPages;
        }

        public TextVM Label { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(() => IsSelected, ref _isSelected, value); }
        }

        public IEnumerable<PrintPageVM> CreatePages()
        {
            return _createPages();
        }
    }
}
