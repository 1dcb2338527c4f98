using System.Collections.Generic;
using System.Linq;
using CALVAVO.Device;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.WiringDiagram
{
    /// <summary>
    /// The wiring diagram page of one module: its terminals with what is wired to them, and the
    /// terminals each element binds together.
    /// </summary>
    public class WiringDiagramPageVM : ViewModelBase
    {
        public WiringDiagramPageVM(Project project, Module module)
        {
            Module = module;
            Title = new FormatTextVM(new StringTextVM("M{0}: {1}"), new StringTextVM(module.SlotNumber.ToString()), TextVM.FromModuleType(module.ModuleType));
            List<Physical> wired = project.Elements.OfType<Physical>().Where(e => e.TerminalUser.Terminals.Any(t => t.Module == module)).ToList();
            Terminals = module.Terminals.Select(t => new WiringDiagramTerminalVM(t, wired.Where(e => e.TerminalUser.Terminals.Contains(t)))).ToList();
            Bindings = wired.Select(e => new WiringDiagramPowerTerminalBindingVM(e.TerminalUser.Terminals.Where(t => t.Module == module))).ToList();
        }

        public Module Module { get; private set; }

        /// <summary>
        /// The module's type, for its picture (Module2Image600Path) and part number.
        /// </summary>
        public ModuleType ModuleType
        {
            get { return Module.ModuleType; }
        }

        /// <summary>
        /// The page's entry in the page menu: slot and module type.
        /// </summary>
        public TextVM Title { get; private set; }

        public IList<WiringDiagramTerminalVM> Terminals { get; private set; }

        /// <summary>
        /// One group of terminals for each element wired to the module.
        /// </summary>
        public IList<WiringDiagramPowerTerminalBindingVM> Bindings { get; private set; }
    }
}
