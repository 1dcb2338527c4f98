/*
 * Wraps a module terminal for the wiring diagram. Its number is read from the terminal on every
 * get, not stored.
 */
using CALVAVO.Model.Terminals;

namespace CALVAVO.ViewModel.WiringDiagram
{
    /// <summary>
    /// A numbered terminal of a module.
    /// </summary>
    public class TerminalVM : ViewModelBase
    {
        public TerminalVM(Terminal terminal)
        {
            Terminal = terminal;
        }

        public Terminal Terminal { get; private set; }

        public int Number
        {
            get { return Terminal.Number; }
        }
    }
}
