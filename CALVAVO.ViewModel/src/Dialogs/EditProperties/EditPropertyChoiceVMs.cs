/*
 * Property editors for values picked from a list. EditPropertyChoiceVM gives the view a list of
 * choices and a SelectedChoice that boxes the chosen value. Subclasses fill these for enums,
 * numbers that may already be taken, project elements chosen by full name, and modules. Writes go
 * straight into the model property; when the property changes, OnPropertyValueChanged raises the
 * view's binding and, for some editors, re-validates. The circuit editor also keeps the element's
 * terminal list in step with the module and the circuit, and the closed-loop editor shows one AVM
 * input per output.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Property;
using CALVAVO.Model.Property.ProjectObjects;
using CALVAVO.Model.Terminals;
using CALVAVO.ViewModel.Text;
using Element = CALVAVO.Model.Element;
using Module = CALVAVO.Model.Module;
using Property = CALVAVO.Model.Property;
using Selections = CALVAVO.Model.Property.Selections;

namespace CALVAVO.ViewModel.Dialogs.EditProperties
{
    /// <summary>
    /// A value chosen among Choices; SelectedChoice is the value chosen, as the view binds it
    /// (the Value of a choice).
    /// </summary>
    public abstract class EditPropertyChoiceVM : EditPropertyVM<Property.Base>
    {
        protected EditPropertyChoiceVM(EditPropertiesVM parent, Property.Base property) : base(parent, property) { }

        public abstract IEnumerable<EditPropertyChoice> Choices { get; }

        public abstract object SelectedChoice { get; set; }

        /// <summary>
        /// Whatever property name changed, the view is told to reread SelectedChoice.
        /// </summary>
        protected override void OnPropertyValueChanged(string propertyName)
        {
            RaisePropertyChanged(() => SelectedChoice);
        }
    }

    /// <summary>A value of an enumeration, among the property's choices (or fewer, when given).</summary>
    public class EditPropertyEnumVM<T> : EditPropertyChoiceVM where T : struct
    {
        private readonly ChoiceList<T> _choiceList;
        private readonly T[] _possibleValues;

        public EditPropertyEnumVM(EditPropertiesVM parent, ChoiceList<T> property, IEnumerable<T> possibleValues = null)
            : base(parent, property)
        {
            _choiceList = property;
            // The given values keep their own order but are cut down to the property's own
            // choices. With choices {A, B, C} and given {C, D, A}, the list is {C, A}. Null means
            // all of the property's choices.
            _possibleValues = (possibleValues ?? property.Choices).Where(v => property.Choices.Contains(v)).ToArray();
        }

        public override IEnumerable<EditPropertyChoice> Choices
        {
            // Builds a new list on every read, so texts are fetched afresh each time the view
            // asks.
            get { return _possibleValues.Select(v => new EditPropertyChoice(v, TextOf(v))).ToList(); }
        }

        public T Selected
        {
            get { return _choiceList.Value; }
            set { _choiceList.Value = value; }
        }

        public override object SelectedChoice
        {
            get { return Selected; }
            // An unboxing cast: the view must pass a boxed T. Null throws, because T is a
            // non-nullable struct.
            set { Selected = (T)value; }
        }
    }

    /// <summary>
    /// This subclass and the ones below it only fix T to one enumeration and offer all of that
    /// property's choices.
    /// </summary>
    public class EditPropertyMutingModeVM : EditPropertyEnumVM<MutingModeType>
    {
        public EditPropertyMutingModeVM(EditPropertiesVM parent, ChoiceList<MutingModeType> property) : base(parent, property) { }
    }

    public class EditPropertyOneShotModeVM : EditPropertyEnumVM<OneShotType>
    {
        public EditPropertyOneShotModeVM(EditPropertiesVM parent, ChoiceList<OneShotType> property) : base(parent, property) { }
    }

    public class EditPropertyResetOptionsVM : EditPropertyEnumVM<ManualResetOptionType>
    {
        public EditPropertyResetOptionsVM(EditPropertiesVM parent, ChoiceList<ManualResetOptionType> property) : base(parent, property) { }
    }

    public class EditPropertyOutputControlVM : EditPropertyEnumVM<OutputControlType>
    {
        public EditPropertyOutputControlVM(EditPropertiesVM parent, ChoiceList<OutputControlType> property) : base(parent, property) { }
    }

    public class EditPropertyBypassOverrideMode : EditPropertyEnumVM<BypassOverrideModeType>
    {
        public EditPropertyBypassOverrideMode(EditPropertiesVM parent, ChoiceList<BypassOverrideModeType> property) : base(parent, property) { }
    }

    public class EditPropertyEnumSimultaneity : EditPropertyEnumVM<SimultaneityType>
    {
        public EditPropertyEnumSimultaneity(EditPropertiesVM parent, ChoiceList<SimultaneityType> property) : base(parent, property) { }
    }

    public class EditPropertyPowerUpModeVM : EditPropertyEnumVM<PowerUpType>
    {
        public EditPropertyPowerUpModeVM(EditPropertiesVM parent, ChoiceList<PowerUpType> property) : base(parent, property) { }
    }

    /// <summary>A number among those given (Choices); subclasses say which are taken.</summary>
    public abstract class EditPropertyNumberVM : EditPropertyChoiceVM
    {
        protected readonly Integer _number;

        protected EditPropertyNumberVM(EditPropertiesVM parent, Integer property)
            : base(parent, property)
        {
            _number = property;
        }

        public override IEnumerable<EditPropertyChoice> Choices
        {
            get
            {
                // Every number from Minimum to Maximum is listed. With limits 0 and 3 that is 0,
                // 1, 2, 3. Taken numbers are dropped, except the current one, so the view can
                // still show the value already chosen.
                return Enumerable.Range(_number.Minimum, _number.Maximum - _number.Minimum + 1)
                    .Where(n => n == Selected || !IsTaken(n)).Select(n => new EditPropertyChoice(n, new StringTextVM(NumberText(n)))).ToList();
            }
        }

        public int Selected
        {
            get { return _number.Value; }
            // Goes through Integer's setter, which throws for a number outside the limits.
            set { _number.Value = value; }
        }

        public override object SelectedChoice
        {
            get { return Selected; }
            set { Selected = (int)value; }
        }

        protected abstract bool IsTaken(int number);

        protected virtual string NumberText(int number)
        {
            return number.ToString();
        }

        /// <summary>
        /// The current number is reported when something else already takes it. The message uses
        /// NumberText, so it matches the text shown in the list.
        /// </summary>
        protected override IEnumerable<TextVM> Problems()
        {
            if (IsTaken(Selected))
            {
                yield return new FormatTextVM(TextVM.FromTextKey(TextKey.VALIDATION_NUMBER_IN_USE), new StringTextVM(NumberText(Selected)));
            }
        }
    }

    /// <summary>The ISD chain of an ISD input: one with room for it; the dialog saves only then (CanSaveIsd).</summary>
    public class EditPropertyISDChannelVM : EditPropertyNumberVM
    {
        private readonly Element.Base _existingElement;

        public EditPropertyISDChannelVM(EditPropertiesVM parent, Integer property, Element.Base existingElement)
            : base(parent, property)
        {
            _existingElement = existingElement;
            // _existingElement must be assigned before this call, because IsTaken passes it to
            // IsIsdChainFull.
            parent.CanSaveIsd = !IsTaken(Selected);
            Validate();
        }

        protected override bool IsTaken(int number)
        {
            return Parent.Project.IsIsdChainFull(number, _existingElement);
        }

        protected override string NumberText(int number)
        {
            // Chains are stored counting from 0 but shown counting from 1: the stored value 0 is
            // listed as "1".
            return (number + 1).ToString();
        }

        protected override void OnPropertyValueChanged(string propertyName)
        {
            base.OnPropertyValueChanged(propertyName);
            // Recomputes the save flag on every change and asks the save command to re-evaluate,
            // so the dialog's Save button follows the chain chosen.
            Parent.CanSaveIsd = !IsTaken(Selected);
            Parent.SaveCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>The bit of a virtual non-safety input: one no other virtual input has.</summary>
    public class EditPropertyVirtualInputBitIndexVM : EditPropertyNumberVM
    {
        public EditPropertyVirtualInputBitIndexVM(EditPropertiesVM parent, Integer property)
            : base(parent, property)
        {
            Validate();
        }

        protected override bool IsTaken(int number)
        {
            // A bit counts as taken only when another virtual non-safety input, not the one being
            // edited, has a bit index property with that value. Inputs without the property are
            // ignored.
            return Parent.Project.VirtualNonSafetyInputs.Any(v => v != Parent.ExistingElement && v.Properties.VirtualInputBitIndex != null
                && v.Properties.VirtualInputBitIndex.Value == number);
        }
    }

    /// <summary>How many colors a press status output shows: no more than its circuit has terminals for.</summary>
    public class EditPropertyPressControlColorConfigVM : EditPropertyNumberVM
    {
        private EditPropertyCircuitVM _circuitPropertyVM;

        public EditPropertyPressControlColorConfigVM(EditPropertiesVM parent, PressControlColorConfig property) : base(parent, property) { }

        /// <summary>The editor of the output's circuit, whose choice limits the colors.</summary>
        public EditPropertyCircuitVM CircuitPropertyVM
        {
            get { return _circuitPropertyVM; }
            set
            {
                // Subscribing makes every change on the circuit editor re-run validation here, so
                // a change of circuit immediately rechecks the color count.
                _circuitPropertyVM = value;
                if (value != null)
                {
                    value.PropertyChanged += (s, e) => Validate();
                }
                Validate();
            }
        }

        protected override bool IsTaken(int number)
        {
            // Nothing is ever taken, so every number between the limits is offered, and the only
            // check is the terminal limit in Problems.
            return false;
        }

        protected override IEnumerable<TextVM> Problems()
        {
            // Replaces the base check. For example, with a circuit of 2 terminals, choosing 3
            // colors gives the error and choosing 2 does not. Without a circuit editor, nothing is
            // reported.
            if (_circuitPropertyVM != null && Selected > _circuitPropertyVM.Property.CircuitValue.TerminalCount)
            {
                yield return TextVM.FromTextKey(TextKey.PRESS_STATUS_OUTPUT_VALIDATION_ERROR);
            }
        }
    }

    /// <summary>An element of the project chosen by the property (none, or one of its candidates but the element edited).</summary>
    public class EditPropertySelectionVM : EditPropertyChoiceVM
    {
        private readonly Selections.ElementSelection _selection;

        public EditPropertySelectionVM(EditPropertiesVM parent, Selections.ElementSelection property)
            : base(parent, property)
        {
            _selection = property;
        }

        public override IEnumerable<EditPropertyChoice> Choices
        {
            get
            {
                // The first choice has string.Empty as its value and means "none". After it come
                // the property's candidates, except the element being edited and any that Allows
                // rejects, each keyed by full name.
                return new[] { new EditPropertyChoice(string.Empty, TextVM.FromTextKey(TextKey.LABEL_EMPTY)) }
                    .Concat(_selection.Candidates(Parent.Project).Where(e => e != Parent.ExistingElement && Allows(e))
                    .Select(e => new EditPropertyChoice(e.FullName, new StringTextVM(e.FullName)))).ToList();
            }
        }

        /// <summary>The full name of the element chosen; empty for none.</summary>
        public override object SelectedChoice
        {
            get { return _selection.Value; }
            // Null from the view is stored as an empty string, which is the same "none" as the
            // first choice.
            set { _selection.Value = (string)value ?? string.Empty; }
        }

        protected virtual bool Allows(Element.Base element)
        {
            return true;
        }
    }

    public class EditPropertyOutputVM : EditPropertySelectionVM
    {
        public EditPropertyOutputVM(EditPropertiesVM parent, Selections.SafetyOutput property) : base(parent, property) { }
    }

    /// <summary>A safety output whose delay is an off-delay.</summary>
    public class EditPropertySafetyOutputWithOffDelay : EditPropertySelectionVM
    {
        public EditPropertySafetyOutputWithOffDelay(EditPropertiesVM parent, Selections.SafetyOutput property) : base(parent, property) { }

        protected override bool Allows(Element.Base element)
        {
            // Elements with no OutputDelay are left out, as are those whose delay is of any other
            // type.
            return element.Properties.OutputDelay != null && element.Properties.OutputDelay.DelayType == DelayType.OFF_DELAY;
        }
    }

    public class EditPropertyInputVM : EditPropertySelectionVM
    {
        public EditPropertyInputVM(EditPropertiesVM parent, Selections.Input property) : base(parent, property) { }
    }

    public class EditPropertyFunctionBlockVM : EditPropertySelectionVM
    {
        public EditPropertyFunctionBlockVM(EditPropertiesVM parent, Selections.FunctionBlock property) : base(parent, property) { }
    }

    public class EditPropertyPressFunctionBlockSelectionVM : EditPropertySelectionVM
    {
        public EditPropertyPressFunctionBlockSelectionVM(EditPropertiesVM parent, Selections.PressFunctionBlock property) : base(parent, property) { }
    }

    public class EditPropertyManualResetVM : EditPropertySelectionVM
    {
        public EditPropertyManualResetVM(EditPropertiesVM parent, ManualResetInput property) : base(parent, property) { }
    }

    public class EditPropertyMutingBlockVM : EditPropertySelectionVM
    {
        public EditPropertyMutingBlockVM(EditPropertiesVM parent, MutingBlock property) : base(parent, property) { }
    }

    public class EditPropertyBypassBlockVM : EditPropertySelectionVM
    {
        public EditPropertyBypassBlockVM(EditPropertiesVM parent, BypassBlock property) : base(parent, property) { }
    }

    /// <summary>The module an element sits on: one of the project's modules with terminals.</summary>
    public class EditPropertyModuleVM : EditPropertyChoiceVM
    {
        private readonly Selections.Module _module;

        public EditPropertyModuleVM(EditPropertiesVM parent, Selections.Module property)
            : base(parent, property)
        {
            _module = property;
        }

        public override IEnumerable<EditPropertyChoice> Choices
        {
            // Choices hold the Module objects themselves and are labeled by slot, so the module in
            // slot 2 is shown as "M2".
            get { return _module.Candidates(Parent.Project).Select(m => new EditPropertyChoice(m, new StringTextVM("M" + m.SlotNumber))).ToList(); }
        }

        public override object SelectedChoice
        {
            get { return _module.Value; }
            // A reference cast, so null from the view is stored as null.
            set { _module.Value = (Module)value; }
        }
    }

    /// <summary>
    /// The circuit of an element and, for an element wired to terminals (not a safety output), the
    /// terminals of its module it takes, one per terminal of the circuit: each free, none twice. A
    /// circuit is selectable when the module has free terminals enough for it.
    /// </summary>
    public class EditPropertyCircuitVM : EditPropertyVM<Circuit>
    {
        private readonly ModuleReference _module;
        private bool _displayCircuitSelector = true;
        private bool _displayTerminals = true;
        /// <summary>
        /// Rebuilt by FitTerminals with one slot per terminal in the property's list; it stays
        /// empty while the element wires no terminals.
        /// </summary>
        private List<TerminalSlot> _terminals = new List<TerminalSlot>();

        public EditPropertyCircuitVM(EditPropertiesVM parent, Circuit property, ModuleReference module)
            : base(parent, property)
        {
            _module = module;
            if (_module != null)
            {
                // When the module changes, the terminal list is refitted so that terminals of the
                // old module are dropped.
                _module.PropertyChanged += (s, e) => FitTerminals();
            }
            // Fitting at construction can already write a new terminal list into the property
            // before the view binds.
            FitTerminals();
        }

        /// <summary>One terminal of the circuit, chosen among the module's.</summary>
        public class TerminalSlot
        {
            private readonly EditPropertyCircuitVM _owner;
            private readonly int _index;

            public TerminalSlot(EditPropertyCircuitVM owner, int index)
            {
                _owner = owner;
                _index = index;
            }

            public TextVM Label
            {
                get { return new StringTextVM((_index + 1).ToString()); }
            }

            public IEnumerable<EditPropertyChoice> Choices
            {
                // Every terminal of the module is offered, taken or not. Terminals that are in use
                // or chosen twice are reported by Problems instead of being hidden. Slots exist
                // only while a module is set, so Value is not null here.
                get { return _owner._module.Value.Terminals.Select(t => new EditPropertyChoice(t, new StringTextVM("T" + t.Number))).ToList(); }
            }

            public Terminal Selected
            {
                get { return _owner._property.TerminalsValue[_index]; }
                set
                {
                    // The list is copied, changed at one position and handed back whole through
                    // SetTerminals, instead of being changed in place.
                    List<Terminal> terminals = _owner._property.TerminalsValue.ToList();
                    terminals[_index] = value;
                    _owner._property.SetTerminals(terminals);
                }
            }
        }

        public bool DisplayCircuitSelector
        {
            get { return _displayCircuitSelector; }
            set { Set(() => DisplayCircuitSelector, ref _displayCircuitSelector, value); }
        }

        public bool DisplayTerminals
        {
            // Stays hidden while there are no slots, even when the flag is true.
            get { return _displayTerminals && _terminals.Count > 0; }
            set { Set(() => DisplayTerminals, ref _displayTerminals, value); }
        }

        public IEnumerable<CircuitType> PossibleValues
        {
            get { return _property.Choices; }
        }

        public IEnumerable<EditPropertyChoice> Choices
        {
            // Only circuits the module has room for are listed.
            get { return PossibleValues.Where(ValueIsSelectable).Select(c => new EditPropertyChoice(c, TextOf(c))).ToList(); }
        }

        public CircuitType SelectedValue
        {
            get { return _property.Value; }
            set
            {
                _property.Value = value;
                // After the property is set, the chosen circuit is passed with Parent.ElementType
                // to CircuitPreferences through the messenger.
                CircuitPreferences.SetPreference(MessengerInstance, Parent.ElementType, value);
            }
        }

        public IEnumerable<TerminalSlot> Terminals
        {
            get { return _terminals; }
        }

        /// <summary>Whether the module has free terminals enough for the circuit (always, for an element without terminals).</summary>
        public bool ValueIsSelectable(CircuitType circuit)
        {
            // For example, a circuit needing 2 terminals on a module with only 1 free terminal is
            // not selectable.
            return !WiresTerminals || PhysicalElementDescriptor.TerminalCount(circuit) <= FreeTerminals().Count();
        }

        private bool WiresTerminals
        {
            get
            {
                // Terminals are wired only when a module is set and the element is neither
                // OutputAdvanced nor Relay. For those two categories, every terminal check below
                // is skipped.
                return _module != null && _module.Value != null
                    && Parent.ElementCategory != CategoryType.OutputAdvanced && Parent.ElementCategory != CategoryType.Relay;
            }
        }

        /// <summary>The module's terminals no other element takes.</summary>
        private IEnumerable<Terminal> FreeTerminals()
        {
            // The edited element is passed as IUser, which gives null when there is none or when
            // it is not an IUser.
            return Parent.Project.QueryAvailableTerminals(_module.Value, CircuitPin.Convertible_SSO, Parent.ExistingElement as IUser)
                .Where(r => r.IsAvailable).Select(r => r.Value);
        }

        /// <summary>Keeps the terminals of the module already chosen, as many as the circuit takes, and adds free ones.</summary>
        private void FitTerminals()
        {
            // Example: the circuit takes 2 terminals and the property holds [T3 on the current
            // module, T5 on another module]. T3 is kept, and the first free terminal other than T3
            // is added. When no terminals are wired, count is 0 and the list becomes empty. When
            // too few terminals are free, the list stays short and Problems reports it.
            int count = WiresTerminals ? _property.CircuitValue.TerminalCount : 0;
            List<Terminal> terminals = _property.TerminalsValue.Where(t => count > 0 && t.Module == _module.Value).Take(count).ToList();
            if (count > 0)
            {
                terminals.AddRange(FreeTerminals().Except(terminals).Take(count - terminals.Count));
            }
            // Writes only when the list differs, so a refit that changes nothing does not touch
            // the property.
            if (!terminals.SequenceEqual(_property.TerminalsValue))
            {
                _property.SetTerminals(terminals);
            }
            // Slots are rebuilt after the write so that each index points into the fitted list.
            _terminals = Enumerable.Range(0, terminals.Count).Select(i => new TerminalSlot(this, i)).ToList();
            RaisePropertyChanged(() => Terminals);
            RaisePropertyChanged(() => DisplayTerminals);
            Validate();
        }

        protected override void OnPropertyValueChanged(string propertyName)
        {
            // Only a change of the circuit itself triggers a refit; other property names are
            // ignored here.
            if (propertyName == "Value")
            {
                RaisePropertyChanged(() => SelectedValue);
                FitTerminals();
            }
        }

        protected override IEnumerable<TextVM> Problems()
        {
            if (!WiresTerminals)
            {
                yield break;
            }
            List<Terminal> terminals = _property.TerminalsValue;
            // A list shorter than the circuit needs, or one containing an empty slot, gives the
            // missing-terminal message.
            if (terminals.Count < _property.CircuitValue.TerminalCount || terminals.Contains(null))
            {
                yield return TextVM.FromTextKey(TextKey.VALIDATION_CIRCUIT_TERMINAL_MISSING);
            }
            // Any terminal chosen twice gives the duplicate message. With [T1, T1] there is 1
            // distinct terminal against 2 chosen ones.
            if (terminals.Where(t => t != null).Distinct().Count() < terminals.Count(t => t != null))
            {
                yield return TextVM.FromTextKey(TextKey.VALIDATION_CIRCUIT_TERMINAL_DUPLICATE);
            }
            List<Terminal> free = FreeTerminals().ToList();
            // Each chosen terminal that is not among the free ones is reported once, by its
            // terminal number.
            foreach (Terminal used in terminals.Where(t => t != null && !free.Contains(t)).Distinct())
            {
                yield return new FormatTextVM(TextVM.FromTextKey(TextKey.VALIDATION_CIRCUIT_TERMINAL_IN_USE), new StringTextVM("T" + used.Number));
            }
        }
    }

    /// <summary>The AVM input each closed-loop output of a press control is checked by.</summary>
    public class EditPropertyClosedLoopOutputsVM : EditPropertyVM<ClosedLoopOutputs>
    {
        public EditPropertyClosedLoopOutputsVM(EditPropertiesVM parent, ClosedLoopOutputs property) : base(parent, property) { }

        /// <summary>One closed-loop output.</summary>
        public class Output
        {
            private readonly EditPropertyClosedLoopOutputsVM _owner;
            private readonly int _index;

            public Output(EditPropertyClosedLoopOutputsVM owner, int index)
            {
                _owner = owner;
                _index = index;
            }

            public TextVM Label
            {
                get { return new StringTextVM((_index + 1).ToString()); }
            }

            public IEnumerable<EditPropertyChoice> Choices
            {
                get
                {
                    // The first choice, string.Empty, means no input. After it come only the
                    // project's inputs of type AVM or AVM_SC10, keyed by full name.
                    return new[] { new EditPropertyChoice(string.Empty, TextVM.FromTextKey(TextKey.LABEL_EMPTY)) }
                        .Concat(_owner.Parent.Project.Inputs.Where(i => i.Type == ElementType.AVM || i.Type == ElementType.AVM_SC10)
                        .Select(i => new EditPropertyChoice(i.FullName, new StringTextVM(i.FullName)))).ToList();
                }
            }

            public string Selected
            {
                get { return _owner._property.AVMInputNames[_index]; }
                // Null from the view is stored as an empty string, the same as the "none" choice.
                set { _owner._property.SetAVMInputName(_index, value ?? string.Empty); }
            }
        }

        public IEnumerable<Output> Outputs
        {
            // There is one row per entry of AVMInputNames, and new row objects are built on every
            // read.
            get { return Enumerable.Range(0, _property.AVMInputNames.Count).Select(i => new Output(this, i)).ToList(); }
        }

        protected override void OnPropertyValueChanged(string propertyName)
        {
            // Any change of the property tells the view to reread Outputs, so the rows are rebuilt
            // and show the current names.
            RaisePropertyChanged(() => Outputs);
        }
    }
}
