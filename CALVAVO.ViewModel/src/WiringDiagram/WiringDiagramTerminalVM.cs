using System.Collections.Generic;
using System.Linq;
using CALVAVO.Model.Element;
using CALVAVO.Model.Terminals;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.WiringDiagram
{
    /// <summary>
    /// A terminal on the wiring diagram, with the elements wired to it.
    /// </summary>
    public class WiringDiagramTerminalVM : TerminalVM
    {
        public WiringDiagramTerminalVM(Terminal terminal, IEnumerable<Physical> users) : base(terminal)
        {
            Users = users.ToList();
            WiredTo = new StringTextVM(string.Join(", ", Users.Select(u => u.FullName)));
        }

        public IList<Physical> Users { get; private set; }

        /// <summary>
        /// The names of the elements wired to the terminal; empty for a free one.
        /// </summary>
        public TextVM WiredTo { get; private set; }
    }
}
