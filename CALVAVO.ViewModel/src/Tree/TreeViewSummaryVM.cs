/*
 * Presents a project as a tree for display. Refresh reads the project's modules and element lists,
 * wraps each entry as a node, and groups the nodes under labelled group nodes, dropping any empty
 * group. It runs once at construction and again on each ModelUpdatedMessage, replacing RootNodes
 * as a whole. The expanded flag chosen at construction is passed to every node built.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.ViewModel.ConfigurationSummary;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Tree
{
    /// <summary>
    /// The project as a tree: its modules, then its elements by kind, each with its properties
    /// (SummaryItemVM). A kind the project has none of is left out. Built again when the project
    /// changes.
    /// </summary>
    public class TreeViewSummaryVM : ViewModelBase
    {
        private readonly Project _project;
        private readonly bool _expanded;
        private IList<ITreeNodeVM> _rootNodes;

        /// <summary>
        /// With expanded, every node starts open (for printing).
        /// </summary>
        public TreeViewSummaryVM(Project project, bool expanded = false)
        {
            _project = project;
            _expanded = expanded;
            // Both fields are set before this registration and the first Refresh, since both read
            // them.
            MessengerInstance.Register<ModelUpdatedMessage>(this, m => Refresh());
            Refresh();
        }

        public IList<ITreeNodeVM> RootNodes
        {
            get { return _rootNodes; }
            // Refresh always assigns a new list, so Set sees a changed reference and raises the
            // change notification.
            private set { Set(() => RootNodes, ref _rootNodes, value); }
        }

        private void Refresh()
        {
            // Module nodes are leaves labelled by slot, so slot 3 gives "M3", with the module type
            // as their value.
            var modules = _project.Modules.Select(m => (ITreeNodeVM)new TreeNodeVM(
                new StringTextVM("M" + m.SlotNumber), TextVM.FromModuleType(m.ModuleType), null, _expanded));
            // This filter relies on Group always supplying a list, never null, as Children.
            RootNodes = new[]
            {
                Group(TextKey.TREE_MODULE_SUMMARY, modules),
                Group(TextKey.TREE_SAFETY_INPUTS, Items(_project.Inputs)),
                Group(TextKey.TREE_NON_SAFETY_INPUTS, Items(_project.VirtualNonSafetyInputs)),
                Group(TextKey.TREE_SAFETY_OUTPUTS, Items(_project.SafetyOutputs)),
                Group(TextKey.TREE_STATUS_OUTPUTS, Items(_project.StatusOutputs)),
                Group(TextKey.TREE_VIRTUAL_OUTPUTS, Items(_project.VirtualStatusOutputs)),
                Group(TextKey.TREE_FUNCTION_BLOCKS, Items(_project.FunctionBlocks))
            }.Where(n => n.Children.Count > 0).ToList();
        }

        private ITreeNodeVM Group(TextKey label, IEnumerable<ITreeNodeVM> children)
        {
            return new TreeNodeVM(TextVM.FromTextKey(label), null, children.ToList(), _expanded);
        }

        private IEnumerable<ITreeNodeVM> Items(IEnumerable<Base> elements)
        {
            // Each element is wrapped in a SummaryItemVM that gets the same expanded flag.
            return elements.Select(e => new SummaryItemVM(e, _expanded));
        }
    }
}
