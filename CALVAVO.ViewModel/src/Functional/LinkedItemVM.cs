namespace CALVAVO.ViewModel.Functional
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using CALVAVO.Model.Property;
    using CALVAVO.ViewModel.Text;

    #endregion

    /// <summary>
    /// Stands on a page for an element of another page whose signal is connected to elements of
    /// this page: its name, the page it is on, and its output nodes, where the lines start. The
    /// page places it in the first column; it is not moved by dragging.
    /// </summary>
    public class LinkedItemVM : FunctionalElementVM
    {
        public LinkedItemVM(FunctionalPageVM parent, Model.Element.Base element)
            : base(parent, element)
        {
        }

        /// <summary>The page the element is on, e.g. "P2"; null for an element on no page.</summary>
        public TextVM PageText
        {
            get
            {
                Location location = Element.Properties.MasterLocation;
                return location != null && location.Value != null ? TextVM.FromFunctionalPage(location.Value.Page, 0) : null;
            }
        }

        public override ICommand MoveCommand
        {
            get { return null; }
        }

        internal override IEnumerable<InputNode> InputNodes
        {
            get { return Enumerable.Empty<InputNode>(); }
        }
    }
}
