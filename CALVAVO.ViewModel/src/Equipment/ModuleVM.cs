namespace CALVAVO.ViewModel.Equipment
{
    #region Using Directives

    using System.Linq;
    using CALVAVO.Model;
    using CALVAVO.Model.Element;

    #endregion

    /// <summary>
    /// A module of the equipment tab: the inputs wired to it, its safety and status outputs, and
    /// the adding of an input (AddInput, also the target of an input kind dropped on it).
    /// </summary>
    public class ModuleVM : ViewModelBase
    {
        #region Constructors

        public ModuleVM(Project project, Module module)
        {
            Module = module;
            Inputs = project.Inputs.Where(i => i.ParentModule == module).Select(i => new EquipmentElementVM(i)).ToArray();
            Outputs = project.SafetyOutputs.Cast<Physical>().Concat(project.StatusOutputs)
                .Where(o => o.ParentModule == module).Select(o => new EquipmentElementVM(o)).ToArray();
            AddInput = new AddInputVM(project, module);
        }

        #endregion Constructors

        #region Properties

        public Module Module { get; private set; }

        public EquipmentElementVM[] Inputs { get; private set; }

        public EquipmentElementVM[] Outputs { get; private set; }

        public AddInputVM AddInput { get; private set; }

        #endregion Properties
    }
}
