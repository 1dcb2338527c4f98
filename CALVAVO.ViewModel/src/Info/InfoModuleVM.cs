using System.Linq;
using System.Windows.Input;
using CALVAVO.Model;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Info
{
    /// <summary>
    /// Info panel of a module: its slot (M0 for the controller), its type and its properties. It
    /// is neither edited nor deleted here.
    /// </summary>
    public class InfoModuleVM : InfoviewBase<Module>
    {
        private ICommand _deleteCommand;

        public InfoModuleVM(Module module, Project project)
            : base(module, project)
        {
            Name = "M" + module.SlotNumber;
            Type = TextVM.FromModuleType(module.ModuleType);
            Properties = KVPInfo.FromProperties(module.Properties, KVPInfo.KVPLocation.QuickView).ToArray();
        }

        protected override object EditItem
        {
            get { return null; }
        }

        public override ICommand DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = CreateDeleteCommand(null)); }
        }
    }
}
