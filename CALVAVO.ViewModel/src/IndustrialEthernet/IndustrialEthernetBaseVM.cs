namespace CALVAVO.ViewModel.IndustrialEthernet
{
    using System.Linq;
    using CALVAVO.Language;
    using CALVAVO.Model;
    using CALVAVO.Model.Element;
    using CALVAVO.ViewModel.Messages;
    using CALVAVO.ViewModel.Text;

    /// <summary>
    /// A table of the Industrial Ethernet tab over a project's virtual status outputs (or inputs):
    /// its name, its labels for empty slots and the slot selected.
    /// </summary>
    public abstract class IndustrialEthernetBaseVM : ViewModelBase
    {
        private static readonly TextVM _ClickToAddLabel = new KeyTextVM(TextKey.IE_CLICK_TO_ADD_LABEL);
        private static readonly TextVM _UnassignedLabel = new KeyTextVM(TextKey.IE_UNASSIGNED_LABEL);

        private readonly Project _project;
        private int _CurrentVSO = -1;

        protected IndustrialEthernetBaseVM(Project project)
        {
            _project = project;
        }

        public Project Project
        {
            get { return _project; }
        }

        /// <summary>The table's name, as the tab lists it.</summary>
        public abstract KeyTextVM Name { get; }

        /// <summary>The function shown in an empty slot.</summary>
        public TextVM ClickToAddLabel
        {
            get { return _ClickToAddLabel; }
        }

        /// <summary>The label an empty slot exports with.</summary>
        public TextVM UnassignedLabel
        {
            get { return _UnassignedLabel; }
        }

        /// <summary>
        /// The slot (virtual status output number) of the row selected; -1 while none is. Selecting
        /// the slot of an output selects that output.
        /// </summary>
        public int CurrentVSO
        {
            get { return _CurrentVSO; }
            set
            {
                if (Set(() => CurrentVSO, ref _CurrentVSO, value))
                {
                    VirtualStatusOutput vso = LookupVSOBySlot(value);
                    if (vso != null)
                    {
                        MessengerInstance.Send(new SelectItemMessage(vso));
                    }
                }
            }
        }

        /// <summary>The virtual status output of the slot; null for an empty slot.</summary>
        public VirtualStatusOutput LookupVSOBySlot(int slot)
        {
            return _project.VirtualStatusOutputs.FirstOrDefault(vso => vso.Properties.VirtualStatusOutputNumber.Value == slot);
        }

        /// <summary>The function a virtual status output shows in the tables: its name.</summary>
        public static TextVM GetFunctionString(VirtualStatusOutput vso)
        {
            return new StringTextVM(vso.FullName);
        }
    }
}
