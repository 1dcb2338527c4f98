/*
 * Editors for the plain values of an element in the properties dialog: flags, texts, names,
 * numbers, times, delays and the project date. Most pass reads and writes straight to their model
 * property and re-raise their own bound value when the model reports a change. The number, time
 * and delay editors instead keep what was typed in a field of their own. They hand it to the
 * property only when it lies within the property's limits, and they run Validate after each entry
 * so Problems can report the range. Name editors check that the full name is neither empty nor
 * used by another element of the project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Property;
using CALVAVO.Model.Property.Enumerations;
using CALVAVO.Model.Property.ProjectObjects;
using CALVAVO.ViewModel.Text;
using Property = CALVAVO.Model.Property;

namespace CALVAVO.ViewModel.Dialogs.EditProperties
{
    /// <summary>A heading over the editors that follow it.</summary>
    public class EditPropertyGroupLabelVM : EditPropertyVM
    {
        /// <summary>
        /// A heading has no model property; it only carries the label given.
        /// </summary>
        private readonly TextVM _label;

        public EditPropertyGroupLabelVM(EditPropertiesVM parent, TextVM label)
            : base(parent)
        {
            _label = label;
        }

        public override TextVM Label
        {
            get { return _label; }
        }
    }

    /// <summary>A yes/no property.</summary>
    public class EditPropertyBooleanVM : EditPropertyVM<Property.Boolean>
    {
        private readonly TextVM _label;

        public EditPropertyBooleanVM(EditPropertiesVM parent, Property.Boolean property, TextVM label = null)
            : base(parent, property)
        {
            _label = label;
        }

        public override TextVM Label
        {
            // Without a label given, the base class's label is used.
            get { return _label ?? base.Label; }
        }

        public bool Value
        {
            get { return _property.Value; }
            set { _property.Value = value; }
        }

        protected override void OnPropertyValueChanged(string propertyName)
        {
            // Any change reported by the property, whatever its name, re-raises Value.
            RaisePropertyChanged(() => Value);
        }
    }

    /// <summary>Whether an active input locks the bypass out.</summary>
    public class EditPropertyBoolInputActiveLockoutVM : EditPropertyBooleanVM
    {
        public EditPropertyBoolInputActiveLockoutVM(EditPropertiesVM parent, Property.Boolean property) : base(parent, property) { }
    }

    /// <summary>Monitored (true) or non-monitored reset.</summary>
    public class EditPropertyMonitoredResetVM : EditPropertyBooleanVM
    {
        public EditPropertyMonitoredResetVM(EditPropertiesVM parent, Property.Boolean property)
            : base(parent, property, TextVM.FromTextKey(TextKey.MONITOREDRESET_RESET_TYPE)) { }
    }

    /// <summary>Whether a press works with two pressures; shown while its SQS input is.</summary>
    public class EditPropertyPressDualPressure : EditPropertyBooleanVM
    {
        public EditPropertyPressDualPressure(EditPropertiesVM parent, Property.Boolean property) : base(parent, property) { }
    }

    /// <summary>A text.</summary>
    public class EditPropertyTextVM : EditPropertyVM<TextString>
    {
        public EditPropertyTextVM(EditPropertiesVM parent, TextString property)
            : base(parent, property)
        {
        }

        public string Value
        {
            get { return _property.Value; }
            // A null from the view is stored as an empty string, so the property never receives
            // null through this setter.
            set { _property.Value = value ?? string.Empty; }
        }

        protected override void OnPropertyValueChanged(string propertyName)
        {
            RaisePropertyChanged(() => Value);
        }
    }

    /// <summary>The name of an element: not empty, and no other element of the project has it.</summary>
    public class EditPropertyNameVM : EditPropertyTextVM
    {
        public EditPropertyNameVM(EditPropertiesVM parent, TextString property)
            : base(parent, property)
        {
            // Validating at once shows a problem with the starting name before the user types
            // anything.
            Validate();
        }

        /// <summary>The full name the element will have.</summary>
        protected virtual string FullName
        {
            get { return Value; }
        }

        protected override IEnumerable<TextVM> Problems()
        {
            // A name of only spaces counts as empty. The duplicate check runs only for a non-empty
            // name, so at most one problem is reported.
            if (string.IsNullOrWhiteSpace(Value))
            {
                yield return TextVM.FromTextKey(TextKey.VALIDATION_NAME_LENGTH);
            }
            else if (Parent.Project.Elements.Any(e => e != Parent.ExistingElement && e.FullName == FullName))
            {
                yield return new FormatTextVM(TextVM.FromTextKey(TextKey.VALIDATION_NAME_DUPLICATE), new StringTextVM(FullName));
            }
        }
    }

    /// <summary>The name of an element on a module, whose full name carries the module's slot.</summary>
    public class EditPropertyNamePhysicalVM : EditPropertyNameVM
    {
        private readonly ModuleReference _module;

        public EditPropertyNamePhysicalVM(EditPropertiesVM parent, TextString property, ModuleReference module)
            : base(parent, property)
        {
            // The base constructor has already validated while _module was still null, when
            // FullName fell back to the plain value. The Validate below repeats the check with the
            // module known.
            _module = module;
            // Validates again whenever the module reference reports any property change, such as a
            // new module and so a new slot.
            _module.PropertyChanged += (s, e) => Validate();
            Validate();
        }

        protected override string FullName
        {
            // With a module chosen, the slot is put in front: slot 2 and name Door give "M2:Door".
            // Without a reference or a module, the plain name is used.
            get { return _module == null || _module.Value == null ? Value : "M" + _module.Value.SlotNumber + ":" + Value; }
        }
    }

    /// <summary>A whole number between its limits.</summary>
    public class EditPropertyVoltageRangeVM : EditPropertyVM<Integer>
    {
        /// <summary>
        /// What was typed, kept apart from the property so that an out-of-range entry stays in the
        /// field.
        /// </summary>
        private int _value;

        public EditPropertyVoltageRangeVM(EditPropertiesVM parent, Integer property)
            : base(parent, property)
        {
            _value = property.Value;
        }

        /// <summary>The value entered; the property takes it when it lies within the limits.</summary>
        public int Value
        {
            get { return _value; }
            set
            {
                // The field is always updated and announced, valid or not; the property takes the
                // value only within the inclusive limits. Example: with limits 0 to 30, typing 40
                // leaves the property at its last valid value, and Problems reports 0 and 30.
                Set(() => Value, ref _value, value);
                if (value >= _property.Minimum && value <= _property.Maximum)
                {
                    _property.Value = value;
                }
                Validate();
            }
        }

        /// <summary>
        /// Checked against the typed value, not the property, since this editor's setter never puts
        /// an out-of-range value into the property.
        /// </summary>
        protected override IEnumerable<TextVM> Problems()
        {
            if (_value < _property.Minimum || _value > _property.Maximum)
            {
                yield return new FormatTextVM(TextVM.FromTextKey(TextKey.VALIDATION_VALUE_RANGE),
                    new StringTextVM(_property.Minimum.ToString()), new StringTextVM(_property.Maximum.ToString()));
            }
        }
    }

    /// <summary>A time, entered in milliseconds, between its limits and on its steps.</summary>
    public class EditPropertyTimeVM : EditPropertyVM<TimeLimit>
    {
        private readonly TextVM _label;
        private long _milliseconds;

        public EditPropertyTimeVM(EditPropertiesVM parent, TimeLimit property, TextVM label)
            : base(parent, property)
        {
            _label = label;
            // The cast drops any fraction of a millisecond.
            _milliseconds = (long)property.Value.TotalMilliseconds;
            // Visible follows the property, here and whenever the property reports that Visible
            // changed.
            Visible = property.Visible;
            Validate();
        }

        public override TextVM Label
        {
            get { return _label; }
        }

        /// <summary>The time entered; the property takes it when the limits allow it.</summary>
        public long Milliseconds
        {
            get { return _milliseconds; }
            set
            {
                Set(() => Milliseconds, ref _milliseconds, value);
                // IsAllowed decides what the limits permit. When the entry isn't allowed, the
                // property keeps its previous time while the field keeps the entry.
                if (_property.IsAllowed(TimeSpan.FromMilliseconds(value)))
                {
                    _property.Value = TimeSpan.FromMilliseconds(value);
                }
                Validate();
            }
        }

        protected override void OnPropertyValueChanged(string propertyName)
        {
            if (propertyName == "Visible")
            {
                Visible = _property.Visible;
            }
        }

        protected override IEnumerable<TextVM> Problems()
        {
            if (!_property.IsAllowed(TimeSpan.FromMilliseconds(_milliseconds)))
            {
                // The message gets the minimum, the maximum and the increment, each in
                // milliseconds.
                yield return new FormatTextVM(TextVM.FromTextKey(TextKey.VALIDATION_TIME_RANGE),
                    new StringTextVM(_property.Minimum.TotalMilliseconds.ToString()), new StringTextVM(_property.Maximum.TotalMilliseconds.ToString()),
                    new StringTextVM(_property.Increment.TotalMilliseconds.ToString()));
            }
        }
    }

    /// <summary>A debounce time (closed to open, or open to closed).</summary>
    public class EditPropertyTimeOpenCloseVM : EditPropertyTimeVM
    {
        public EditPropertyTimeOpenCloseVM(EditPropertiesVM parent, TimeLimit property, TextVM label) : base(parent, property, label) { }
    }

    /// <summary>The period of a press's inch mode.</summary>
    public class EditPropertyInchPeriodVM : EditPropertyTimeVM
    {
        public EditPropertyInchPeriodVM(EditPropertiesVM parent, TimeLimit property, TextVM label) : base(parent, property, label) { }
    }

    /// <summary>The on time of a press's inch mode.</summary>
    public class EditPropertyInchOnTimeVM : EditPropertyTimeVM
    {
        public EditPropertyInchOnTimeVM(EditPropertiesVM parent, TimeLimit property, TextVM label) : base(parent, property, label) { }
    }

    /// <summary>The time one signal of an AVM input is monitored within.</summary>
    public class EditPropertyTimeAVMMonitoringLimitVM : EditPropertyTimeVM
    {
        private readonly InputNode.Source _source;

        public EditPropertyTimeAVMMonitoringLimitVM(EditPropertiesVM parent, InputNode.Source source, TextVM label)
            : base(parent, source.MonitoringLimit, label)
        {
            _source = source;
        }

        public bool IsSourceEnabled
        {
            // Read from the signal on each get.
            get { return _source.IsEnabled; }
        }

        /// <summary>The limit belongs to the signal, not to a property of the owner.</summary>
        public override IEnumerable<Property.Base> PropertiesHandled()
        {
            return Enumerable.Empty<Property.Base>();
        }
    }

    /// <summary>The delay of an output: its kind, and its time within the delay's limits.</summary>
    public class EditPropertyOutputDelayVM : EditPropertyVM<Delay>
    {
        private long _milliseconds;

        public EditPropertyOutputDelayVM(EditPropertiesVM parent, Delay property)
            : base(parent, property)
        {
            _milliseconds = (long)property.DelayValue.TotalMilliseconds;
        }

        public IEnumerable<EditPropertyChoice> Choices
        {
            // Each read builds a new list, with one EditPropertyChoice per kind the property
            // offers and the text TextOf gives it.
            get { return _property.Choices.Select(c => new EditPropertyChoice(c, TextOf(c))).ToList(); }
        }

        public DelayType Selected
        {
            get { return _property.DelayType; }
            set { _property.DelayType = value; }
        }

        public bool HasTime
        {
            // The kind NONE has no time, so the view can hide the time field.
            get { return _property.DelayType != DelayType.NONE; }
        }

        public long Milliseconds
        {
            get { return _milliseconds; }
            set
            {
                Set(() => Milliseconds, ref _milliseconds, value);
                TimeSpan time = TimeSpan.FromMilliseconds(value);
                // Both limits are inclusive; outside them only the field changes, and Problems
                // reports the range.
                if (time >= _property.LowerLimit && time <= _property.UpperLimit)
                {
                    _property.DelayValue = time;
                }
                Validate();
            }
        }

        protected override void OnPropertyValueChanged(string propertyName)
        {
            // Any change reported by the delay re-raises the kind and HasTime. The typed time in
            // _milliseconds is not re-read from the property.
            RaisePropertyChanged(() => Selected);
            RaisePropertyChanged(() => HasTime);
        }

        protected override IEnumerable<TextVM> Problems()
        {
            TimeSpan time = TimeSpan.FromMilliseconds(_milliseconds);
            if (time < _property.LowerLimit || time > _property.UpperLimit)
            {
                // The step shown is always 1 millisecond.
                yield return new FormatTextVM(TextVM.FromTextKey(TextKey.VALIDATION_TIME_RANGE),
                    new StringTextVM(_property.LowerLimit.TotalMilliseconds.ToString()), new StringTextVM(_property.UpperLimit.TotalMilliseconds.ToString()),
                    new StringTextVM("1"));
            }
        }
    }

    /// <summary>The date of the project.</summary>
    public class EditPropertyProjectDateVM : EditPropertyVM<ProjectDate>
    {
        public EditPropertyProjectDateVM(EditPropertiesVM parent, ProjectDate property) : base(parent, property) { }

        public DateTime Value
        {
            get { return _property.Value; }
            set { _property.Value = value; }
        }

        protected override void OnPropertyValueChanged(string propertyName)
        {
            RaisePropertyChanged(() => Value);
        }
    }
}
