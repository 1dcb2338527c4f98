/*
 * Holds a delay as a choice of DelayType, taken from all of that enum's values, together with a
 * time value held within fixed limits. Setting the time value checks it against the limits, then
 * rounds it to the one-millisecond increment. It then raises "DelayValue" and "Value". A handler
 * added in the constructor follows every "Value" notification with "DelayType", so bindings on
 * either name refresh.
 */
namespace CALVAVO.Model.Property.Enumerations
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Linq;

    #endregion

    public class Delay : ChoiceList<DelayType>, ITimeLimit, INotifyPropertyChanged
    {
        #region Fields

        private TimeSpan _DelayValue;
        private readonly TimeSpan _LowerLimit;
        private readonly TimeSpan _UpperLimit;

        #endregion Fields

        #region Constructors

        public Delay(TimeSpan lowerLimit, TimeSpan upperLimit, DelayType defaultDelayType, TimeSpan defaultDelayValue) : base(PropertyType.DELAY, Enum.GetValues(typeof(DelayType)).OfType<DelayType>(), defaultDelayType)
        {
            _LowerLimit = lowerLimit;
            _UpperLimit = upperLimit;

            // Assigned directly, so the default value is neither checked against the limits nor
            // rounded.
            _DelayValue = defaultDelayValue;

            PropertyChanged += delegate(object s, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Value")
                {
                    FirePropertyChanged("DelayType");
                }
            };
        }

        #endregion Constructors

        #region Properties

        public TimeSpan UpperLimit
        {
            get { return _UpperLimit; }
        }
        public TimeSpan LowerLimit
        {
            get { return _LowerLimit; }
        }

        public DelayType DelayType
        {
            get
            {
                return Value;
            }
            set
            {
                Value = value;
            }
        }

        public TimeSpan DelayValue
        {
            get { return _DelayValue; }
            set
            {
                // The limit checks run on the unrounded value, before any rounding.
                if (value < _LowerLimit)
                {
                    throw new ArgumentOutOfRangeException("value", "Time value below lower limit");
                }
                if (value > _UpperLimit)
                {
                    throw new ArgumentOutOfRangeException("value", "Time value above upper limit");
                }

                if (_DelayValue != value)
                {
                    // With the 1 ms increment (10,000 ticks), 17,000 ticks gives quotient 1 and
                    // remainder 7,000. That is more than 5,000, so it rounds up to 20,000 ticks (2
                    // ms). 12,345 ticks rounds down to 10,000, and an exact half also rounds down.
                    Int64 quotient = value.Ticks / ((ITimeLimit)this).Increment.Ticks;
                    Int64 remainder = value.Ticks % ((ITimeLimit)this).Increment.Ticks;
                    if (remainder > ((ITimeLimit)this).Increment.Ticks/2)
                    {
                        quotient++;
                    }

                    _DelayValue = new TimeSpan(quotient * ((ITimeLimit)this).Increment.Ticks);
                    FirePropertyChanged("DelayValue");
                    FirePropertyChanged("Value");
                }
            }
        }

        #endregion Properties

        #region Methods

        public override bool DoesValueMatch(Base Other)
        {
            // The as cast returns null for a null or non-Delay argument, so both give false. The
            // limits are not compared.
            var other = Other as Delay;
            if (other == null)
            {
                return false;
            }
            if (other.Value != Value)
            {
                return false;
            }

            if (other._DelayValue != _DelayValue)
            {
                return false;
            }

            return true;
        }

        public override Base CreateCopy()
        {
            // The initializer runs after the constructor, so the NONE passed in is overwritten.
            // _DelayValue is set directly, which skips rounding and change events.
            return new Delay(_LowerLimit,_UpperLimit,DelayType.NONE, _DelayValue) {Value = Value, _DelayValue = _DelayValue};
        }

        #endregion Methods

        #region Explicit Implementations

        TimeSpan ITimeLimit.Increment
        {
            // One millisecond, built as a new instance on each read.
            get { return new TimeSpan(0, 0, 0, 0, 1); }
        }

        TimeSpan ITimeLimit.Value
        {
            get
            {
                // Goes through DelayValue, so callers using the interface get the same limit
                // checks, rounding and notifications.
                return DelayValue;
            }
            set
            {
                DelayValue = value;
            }
        }

        #endregion Explicit Implementations
    }
}
