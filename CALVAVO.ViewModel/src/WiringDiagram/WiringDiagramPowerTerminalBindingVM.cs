/*
 * Wraps each model terminal in a TerminalVM once, at construction, and exposes the wrapped list
 * through Terminals in input order.
 */
using System.Collections.Generic;
using System.Linq;

using CALVAVO.Model.Terminals;

namespace CALVAVO.ViewModel.WiringDiagram
{
  public class WiringDiagramPowerTerminalBindingVM : ViewModelBase
  {
    private readonly List<TerminalVM> _terminals;

    public WiringDiagramPowerTerminalBindingVM(IEnumerable<Terminal> terminals)
    {
      // ToList materializes the projection now, so later changes to the source sequence never
      // reach Terminals.
      this._terminals = terminals.Select(t => new TerminalVM(t)).ToList();
    }

    public IEnumerable<TerminalVM> Terminals => this._terminals;
  }
}
