/*
 * Holds property values of several kinds behind one generic base. ValueOf<T> stores the value,
 * raises a "Value" change only when a set really changes it, and compares two properties by
 * runtime type, PropertyType and value. Each concrete kind adds what it needs on top: Integer
 * checks its limits before handing the value to the base setter, TextString carries a naming stem,
 * and ModuleReference compares modules by slot. Every kind supplies CreateCopy, which builds a new
 * property of the same kind from the current value and its extra settings.
 */
namespace CALVAVO.Model.Property
{
    #region Using Directives

    using System.Collections.Generic;

    #endregion

    /// <summary>
    /// A property holding one plain value; setting a different value raises "Value".
    /// </summary>
    public abstract class ValueOf<T> : Base
    {
        #region Fields

        /// <summary>
        /// Only the Value property writes this field after construction, so every later change
        /// passes the equality check and the change notification.
        /// </summary>
        private T _Value;

        #endregion Fields

        #region Constructors

        protected ValueOf(PropertyType type, T initialValue) : base(type)
        {
            // The initial value goes straight into the field, so it raises no "Value" change and
            // skips the range check that Integer's setter applies.
            _Value = initialValue;
        }

        #endregion Constructors

        #region Properties

        public virtual T Value
        {
            get { return _Value; }
            set
            {
                // The default comparer handles null for reference types. Setting a string property
                // from null to null, or an int from 5 to 5, fires nothing.
                if (!EqualityComparer<T>.Default.Equals(_Value, value))
                {
                    _Value = value;
                    FirePropertyChanged("Value");
                }
            }
        }

        #endregion Properties

        #region Methods

        public override bool DoesValueMatch(Base other)
        {
            var same = other as ValueOf<T>;
            // The runtime types must be identical, so a subclass never matches its base kind even
            // when the values are equal. The PropertyType must match too.
            return same != null && same.GetType() == GetType() && same.Type == Type && EqualityComparer<T>.Default.Equals(same._Value, _Value);
        }

        #endregion Methods
    }

    /// <summary>A yes/no setting.</summary>
    public class Boolean : ValueOf<bool>
    {
        public Boolean(PropertyType type, bool initialValue) : base(type, initialValue)
        {
        }

        /// <summary>A kind of Boolean (see Booleans) is made again by its own constructor from the value.</summary>
        public override Base CreateCopy()
        {
            // A plain Boolean is rebuilt with its PropertyType. A subclass is created by Activator
            // with the value as its only argument, so every subclass needs a public constructor
            // taking one bool and must choose its own PropertyType there.
            return GetType() == typeof(Boolean) ? new Boolean(Type, Value) : (Base)System.Activator.CreateInstance(GetType(), new object[] { Value });
        }
    }

    /// <summary>A text such as a name; DefaultPrefix is the stem new names are numbered from.</summary>
    public class TextString : ValueOf<string>
    {
        private readonly string _DefaultPrefix;

        /// <summary>
        /// When no stem is given, DefaultPrefix is an empty string, not null.
        /// </summary>
        public TextString(PropertyType type, string initialValue, string defaultPrefix = "") : base(type, initialValue)
        {
            _DefaultPrefix = defaultPrefix;
        }

        public string DefaultPrefix
        {
            get { return _DefaultPrefix; }
        }

        public override Base CreateCopy()
        {
            return new TextString(Type, Value, _DefaultPrefix);
        }
    }

    /// <summary>A whole number kept between its limits.</summary>
    public class Integer : ValueOf<int>
    {
        private readonly int _Minimum;
        private readonly int _Maximum;

        public Integer(PropertyType type, int initialValue, int minimum, int maximum) : base(type, initialValue)
        {
            _Minimum = minimum;
            _Maximum = maximum;
        }

        public int Minimum
        {
            get { return _Minimum; }
        }

        public int Maximum
        {
            get { return _Maximum; }
        }

        public override int Value
        {
            get { return base.Value; }
            set
            {
                // The check comes before base.Value, so a rejected value leaves the old value and
                // fires no change. With limits 0 and 7, setting 7 is stored and setting 8 throws.
                if (value < _Minimum || value > _Maximum)
                {
                    throw new System.ArgumentOutOfRangeException("value", value, "Value outside " + _Minimum + ".." + _Maximum);
                }
                base.Value = value;
            }
        }

        public override Base CreateCopy()
        {
            // The copy keeps the same limits, so it applies the same range check as the original.
            return new Integer(Type, Value, _Minimum, _Maximum);
        }
    }

    /// <summary>The module an element sits on.</summary>
    public class ModuleReference : ValueOf<Module>
    {
        public ModuleReference(Module module) : base(PropertyType.Module, module)
        {
        }

        /// <summary>Modules match when they stand in the same slot.</summary>
        public override bool DoesValueMatch(Base other)
        {
            var same = other as ModuleReference;
            // Two null modules match. A null and a non-null module never match. Otherwise only
            // SlotNumber is compared, so two different Module objects in slot 3 count as the same
            // value.
            return same != null && (same.Value == null ? Value == null : Value != null && same.Value.SlotNumber == Value.SlotNumber);
        }

        public override Base CreateCopy()
        {
            // The copy refers to the same Module object as the original; only the property wrapper
            // is new.
            return new ModuleReference(Value);
        }
    }
}
