namespace CALVAVO.ViewModel.Equipment
{
    #region Using Directives

    using System.Linq;
    using CALVAVO.Model;
    using CALVAVO.Model.Query;
    using CALVAVO.ViewModel.Command;
    using CALVAVO.ViewModel.Dialogs.EditProperties;

    #endregion

    /// <summary>
    /// Adds an input to a module: the kinds of safety and non-safety input (each available while
    /// the module has terminals enough for it), and AddCommand, which opens the edit dialog for a
    /// new input of the kind chosen; saving it adds the input.
    /// </summary>
    public class AddInputVM : ViewModelBase
    {
        #region Fields

        private readonly Project _project;
        private readonly Module _module;
        private StandardCommand<PhysicalElementDescriptor> _addCommand;

        #endregion Fields

        #region Constructors

        public AddInputVM(Project project, Module module)
        {
            _project = project;
            _module = module;
        }

        #endregion Constructors

        #region Properties

        public Result<PhysicalElementDescriptor>[] SafetyInputs
        {
            get { return _project.QueryAddablePhysicalElements(_module).Where(r => r.Value.IsSafety).ToArray(); }
        }

        public Result<PhysicalElementDescriptor>[] NonSafetyInputs
        {
            get { return _project.QueryAddablePhysicalElements(_module).Where(r => !r.Value.IsSafety).ToArray(); }
        }

        public StandardCommand<PhysicalElementDescriptor> AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    _addCommand = new StandardCommand<PhysicalElementDescriptor>(d => Add(d),
                        d => d != null && _project.QueryAddablePhysicalElements(_module).Any(r => r.Value == d && r.IsAvailable));
                }
                return _addCommand;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>Opens the edit dialog for a new input of the kind; its save adds the input.</summary>
        public EditPropertiesVM Add(PhysicalElementDescriptor descriptor)
        {
            var editor = new EditPropertiesVM(_project, _project.CreateDefaultElementProperties(_module, descriptor),
                properties => _project.AddNewEquipmentElement(descriptor, properties), descriptor.ElementType);
            editor.Show();
            return editor;
        }

        #endregion Methods
    }
}
