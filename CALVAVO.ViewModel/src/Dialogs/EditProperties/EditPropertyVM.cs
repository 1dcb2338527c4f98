using System;
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Model;
using CALVAVO.ViewModel.Text;
using Property = CALVAVO.Model.Property;

namespace CALVAVO.ViewModel.Dialogs.EditProperties
{
    /// <summary>
    /// One editor of the properties dialog: it shows (Visible) and edits (IsEnabled) its part of
    /// the properties, and reports what keeps them from being saved (ValidationIssues).
    /// </summary>
    public abstract class EditPropertyVM : ViewModelBase
    {
        protected readonly EditPropertiesVM _parent;
        private bool _visible = true;
        private bool _isEnabled = true;
        private List<EditPropertyProblem> _validationIssues = new List<EditPropertyProblem>();

        protected EditPropertyVM(EditPropertiesVM parent)
        {
            _parent = parent;
        }

        public EditPropertiesVM Parent
        {
            get { return _parent; }
        }

        public virtual TextVM Label
        {
            get { return null; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { Set(() => Visible, ref _visible, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { Set(() => IsEnabled, ref _isEnabled, value); }
        }

        /// <summary>Raised as "ValidationIssues" when the problems change.</summary>
        public List<EditPropertyProblem> ValidationIssues
        {
            get { return _validationIssues; }
        }

        public bool IsValid
        {
            get { return _validationIssues.Count == 0; }
        }

        /// <summary>The properties of the owner this editor changes; the dialog makes no other editor for them.</summary>
        public virtual IEnumerable<Property.Base> PropertiesHandled()
        {
            return Enumerable.Empty<Property.Base>();
        }

        /// <summary>What keeps the edited value from being saved, as the rules of the property tell.</summary>
        protected virtual IEnumerable<TextVM> Problems()
        {
            return Enumerable.Empty<TextVM>();
        }

        protected void Validate()
        {
            List<EditPropertyProblem> issues = Problems().Select(p => new EditPropertyProblem(this, p)).ToList();
            if (!issues.Select(i => i.Message).SequenceEqual(_validationIssues.Select(i => i.Message)))
            {
                _validationIssues = issues;
                RaisePropertyChanged(() => ValidationIssues);
            }
        }

        /// <summary>The text of an enumeration value, by its kind; its name where the kind has no texts.</summary>
        public static TextVM TextOf(object value)
        {
            if (value is CircuitType) return TextVM.FromCircuitType((CircuitType)value);
            if (value is InputClassType) return TextVM.FromInputClassType((InputClassType)value);
            if (value is MutingModeType) return TextVM.FromMutingModeType((MutingModeType)value);
            if (value is OneShotType) return TextVM.FromOneShotType((OneShotType)value);
            if (value is BypassOverrideModeType) return TextVM.FromBypassOverrideModeType((BypassOverrideModeType)value);
            if (value is ManualResetOptionType) return TextVM.FromManualResetOptionType((ManualResetOptionType)value);
            if (value is PowerUpType) return TextVM.FromPowerUpType((PowerUpType)value);
            if (value is SimultaneityType) return TextVM.FromSimultaneityType((SimultaneityType)value);
            if (value is SignalConventionType) return TextVM.FromSignalConventionType((SignalConventionType)value);
            if (value is FlashingRateType) return TextVM.FromFlashingRateType((FlashingRateType)value);
            if (value is OutputControlType) return TextVM.FromOutputControlType((OutputControlType)value);
            if (value is DelayType) return TextVM.FromOutputDelayType((DelayType)value);
            return new StringTextVM(Convert.ToString(value));
        }
    }

    /// <summary>The editor of one property of the owner.</summary>
    public abstract class EditPropertyVM<T> : EditPropertyVM where T : Property.Base
    {
        protected readonly T _property;

        protected EditPropertyVM(EditPropertiesVM parent, T property)
            : base(parent)
        {
            _property = property;
            _property.PropertyChanged += (s, e) =>
            {
                OnPropertyValueChanged(e.PropertyName);
                Validate();
            };
        }

        public T Property
        {
            get { return _property; }
        }

        public override TextVM Label
        {
            get { return TextVM.FromPropertyType(_property.Type); }
        }

        public override IEnumerable<Property.Base> PropertiesHandled()
        {
            return new Property.Base[] { _property };
        }

        /// <summary>The property changed: the editor tells of the member that shows it.</summary>
        protected virtual void OnPropertyValueChanged(string propertyName)
        {
        }
    }

    /// <summary>A problem an editor reports: the message the dialog shows.</summary>
    public class EditPropertyProblem
    {
        public EditPropertyProblem(EditPropertyVM editor, TextVM message)
        {
            Editor = editor;
            Message = message;
        }

        public EditPropertyVM Editor { get; private set; }

        public TextVM Message { get; private set; }
    }

    /// <summary>One choice of a choice editor: the value and its text.</summary>
    public class EditPropertyChoice
    {
        public EditPropertyChoice(object value, TextVM label)
        {
            Value = value;
            Label = label;
        }

        public object Value { get; private set; }

        public TextVM Label { get; private set; }
    }
}

namespace CALVAVO.ViewModel
{
    using CALVAVO.Common.Collections;

    /// <summary>View models shown one under the other.</summary>
    public class StackedItemsVM : ViewModelBase
    {
        private IBulkObservableCollection<ViewModelBase> _items;

        public IBulkObservableCollection<ViewModelBase> Items
        {
            get { return _items; }
            set { Set(() => Items, ref _items, value); }
        }
    }
}
