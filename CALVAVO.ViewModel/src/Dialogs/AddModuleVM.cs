/*
 * Offers the modules that Project.QueryAddableModules reports for the project, and adds the chosen
 * one. The list is taken once, when the dialog is built. The add command accepts only a descriptor
 * from that list marked available, then adds a new equipment module of that kind and closes the
 * dialog.
 */
namespace CALVAVO.ViewModel.Dialogs
{
    #region Using Directives

    using System.Linq;
    using CALVAVO.Language;
    using CALVAVO.Model;
    using CALVAVO.Model.Query;
    using CALVAVO.ViewModel.Command;
    using CALVAVO.ViewModel.Text;

    #endregion

    /// <summary>
    /// Adds an expansion module: the kinds of module of the controller's family, each available
    /// while the project is not full (IsFull). Adding one closes the dialog.
    /// </summary>
    public class AddModuleVM : DialogBase
    {
        #region Fields

        private readonly Project _project;
        private StandardCommand<ModuleDescriptor> _addCommand;

        #endregion Fields

        #region Constructors

        public AddModuleVM(Project project)
        {
            _project = project;
            // A snapshot made by ToArray: modules added while the dialog is open do not change
            // which entries are available.
            Modules = project.QueryAddableModules().ToArray();
        }

        #endregion Constructors

        #region Properties

        public TextVM HeaderText
        {
            get { return TextVM.FromTextKey(TextKey.EQUIPMENT_ADD_MODULE); }
        }

        public Result<ModuleDescriptor>[] Modules { get; private set; }

        public StandardCommand<ModuleDescriptor> AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    // Built on first access and reused afterwards, so the view always binds to the
                    // same command object.
                    _addCommand = new StandardCommand<ModuleDescriptor>(d =>
                    {
                        _project.AddNewEquipmentModule(d);
                        Close();
                    }, d => Modules.Any(r => r.Value == d && r.IsAvailable));
                }
                return _addCommand;
            }
        }

        #endregion Properties
    }
}
