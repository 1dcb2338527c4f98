namespace CALVAVO.ViewModel.Equipment
{
    #region Using Directives

    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using CALVAVO.Common.Collections;
    using CALVAVO.Language;
    using CALVAVO.Model;
    using CALVAVO.ViewModel.Command;
    using CALVAVO.ViewModel.Dialogs;
    using CALVAVO.ViewModel.Messages;
    using CALVAVO.ViewModel.Text;

    #endregion

    /// <summary>
    /// The equipment tab: the controller and its expansion modules (Modules, one ModuleVM each,
    /// with the inputs and outputs on it, and their thumbnails), the adding of modules and of
    /// virtual status outputs. It follows the project's modules and elements until Cleanup.
    /// </summary>
    public class EquipmentVM : ViewModelBase
    {
        #region Fields

        private readonly Project _project;
        private readonly ObservableCollection<ModuleVM> _modules = new ObservableCollection<ModuleVM>();
        private readonly INotifyCollectionChanged[] _watched;
        private BulkObservableCollection<object> _selection;
        private StandardCommand _addModuleCommand;
        private StandardCommand<ModuleDescriptor> _dropModuleCommand;
        private StandardCommand _addVSOCommand;

        #endregion Fields

        #region Constructors

        public EquipmentVM(Project project)
        {
            _project = project;
            Thumbnails = new ModuleLayoutThumbnailVM(project);
            _watched = new INotifyCollectionChanged[] { project.Modules, project.Inputs, project.SafetyOutputs, project.StatusOutputs, project.VirtualStatusOutputs };
            foreach (INotifyCollectionChanged collection in _watched)
            {
                collection.CollectionChanged += Project_CollectionChanged;
            }
            MessengerInstance.Register<SelectionChangedMessage>(this, OnSelectionChanged);
            Refresh();
        }

        #endregion Constructors

        #region Properties

        public Project Project
        {
            get { return _project; }
        }

        public ModuleLayoutThumbnailVM Thumbnails { get; private set; }

        /// <summary>The controller first, then the expansion modules by slot.</summary>
        public ObservableCollection<ModuleVM> Modules
        {
            get { return _modules; }
        }

        /// <summary>The kinds of module that can be dragged onto the drop point (ModDropPoint).</summary>
        public ModuleDescriptor[] ModuleKinds
        {
            get { return _project.QueryAddableModules().Select(r => r.Value).ToArray(); }
        }

        /// <summary>The kinds of input that can be dragged onto a module's drop point (InputDropPoint).</summary>
        public PhysicalElementDescriptor[] InputKinds
        {
            get { return _project.QueryAddablePhysicalElements(_project.Modules[0]).Select(r => r.Value).ToArray(); }
        }

        /// <summary>Shows the dialog that adds a module; only while the project is not full.</summary>
        public StandardCommand AddModuleCommand
        {
            get
            {
                if (_addModuleCommand == null)
                {
                    _addModuleCommand = new StandardCommand(() => ShowDialog(new AddModuleVM(_project)), CanAddModule)
                    {
                        Label = TextVM.FromTextKey(TextKey.EQUIPMENT_ADD_MODULE)
                    };
                }
                return _addModuleCommand;
            }
        }

        /// <summary>Adds a module of the kind dropped on the drop point, while the project is not full.</summary>
        public StandardCommand<ModuleDescriptor> DropModuleCommand
        {
            get
            {
                if (_dropModuleCommand == null)
                {
                    _dropModuleCommand = new StandardCommand<ModuleDescriptor>(d => _project.AddNewEquipmentModule(d), d => d != null && CanAddModule());
                }
                return _dropModuleCommand;
            }
        }

        /// <summary>Shows the dialog that adds a virtual status output; labelled with the number still free.</summary>
        public StandardCommand AddVSOCommand
        {
            get
            {
                if (_addVSOCommand == null)
                {
                    _addVSOCommand = new StandardCommand(() => ShowDialog(new AddVSOVM(_project)), () => _project.TotalRemainingVirtualStatusOutputs > 0);
                }
                return _addVSOCommand;
            }
        }

        #endregion Properties

        #region Methods

        public override void Cleanup()
        {
            foreach (INotifyCollectionChanged collection in _watched)
            {
                collection.CollectionChanged -= Project_CollectionChanged;
            }
            base.Cleanup();
        }

        private bool CanAddModule()
        {
            return _project.QueryAddableModules().Any(r => r.IsAvailable);
        }

        private void Project_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            _modules.Clear();
            foreach (Module module in _project.Modules)
            {
                _modules.Add(new ModuleVM(_project, module));
            }
            UpdateSelection();
            AddModuleCommand.RaiseCanExecuteChanged();
            DropModuleCommand.RaiseCanExecuteChanged();
            AddVSOCommand.Label = AddVSOVM.RemainingText(_project);
            AddVSOCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => ModuleKinds);
            RaisePropertyChanged(() => InputKinds);
            RaisePropertyChanged(() => AddVSOCommand);
        }

        private void OnSelectionChanged(SelectionChangedMessage message)
        {
            _selection = message.SelectedItems;
            UpdateSelection();
        }

        private void UpdateSelection()
        {
            foreach (EquipmentElementVM element in _modules.SelectMany(m => m.Inputs.Concat(m.Outputs)))
            {
                element.IsSelectedItem = _selection != null && _selection.Contains(element.Element);
            }
        }

        #endregion Methods
    }
}
