namespace CALVAVO.ViewModel.Dialogs
{
    #region Using Directives

    using System.Linq;
    using CALVAVO.Language;
    using CALVAVO.Model;
    using CALVAVO.Model.Element;
    using CALVAVO.Model.Property.Selections.ProfinetLocation;
    using CALVAVO.ViewModel.Command;
    using CALVAVO.ViewModel.Text;

    #endregion

    /// <summary>
    /// Adds a virtual status output that sends the state of the element chosen (Selected), at the
    /// Profinet place given (null: none), while the project has virtual status outputs left.
    /// Adding one closes the dialog.
    /// </summary>
    public class AddVSOVM : DialogBase
    {
        #region Fields

        private readonly Project _project;
        private readonly ProfinetLocationValue _location;
        private Base _selected;
        private StandardCommand _addCommand;

        #endregion Fields

        #region Constructors

        public AddVSOVM(Project project, Base selected = null, ProfinetLocationValue location = null)
        {
            _project = project;
            _selected = selected;
            _location = location;
        }

        #endregion Constructors

        #region Properties

        /// <summary>"Add virtual status output (N remaining)".</summary>
        public TextVM HeaderText
        {
            get { return RemainingText(_project); }
        }

        /// <summary>The elements whose state an output can send.</summary>
        public Base[] Elements
        {
            get { return _project.Elements.Where(e => !(e is VirtualStatusOutput)).ToArray(); }
        }

        public Base Selected
        {
            get { return _selected; }
            set
            {
                Set(() => Selected, ref _selected, value);
                AddCommand.RaiseCanExecuteChanged();
            }
        }

        public StandardCommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    _addCommand = new StandardCommand(Add, () => _selected != null && _project.TotalRemainingVirtualStatusOutputs > 0)
                    {
                        Label = TextVM.FromTextKey(TextKey.ADD)
                    };
                }
                return _addCommand;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>"Add virtual status output (N remaining)", N the outputs the project has left.</summary>
        public static TextVM RemainingText(Project project)
        {
            return new FormatTextVM(new KeyTextVM(TextKey.ADD_VIRTUALSTATUSOUTPUT_N_REMAINING), new StringTextVM(project.TotalRemainingVirtualStatusOutputs.ToString()));
        }

        private void Add()
        {
            _project.AddNewVirtualStatusOutput(_project.CreateDefaultVirtualStatusOutputProperties(_selected, _location));
            Close();
        }

        #endregion Methods
    }
}
