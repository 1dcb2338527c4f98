namespace CALVAVO.Model
{
    /// <summary>How a signal arriving at an input node is read: as sent, or inverted (NormallyOpen).</summary>
    public enum NodePolarity
    {
        NormallyClosed,
        NormallyOpen
    }

    /// <summary>What a circuit type means for wiring: the terminals it takes and whether it has one channel.</summary>
    public class CircuitDescriptor
    {
        public CircuitDescriptor(CircuitType type)
        {
            Type = type;
        }

        public CircuitType Type { get; private set; }

        /// <summary>The terminals the circuit takes, as its name counts them (TwoNc: 2); 0 where the name counts none (TransOneAStdHigh).</summary>
        public int TerminalCount
        {
            get { return PhysicalElementDescriptor.TerminalCount(Type); }
        }

        public bool IsSingleChannel
        {
            get { return TerminalCount == 1; }
        }
    }
}

namespace CALVAVO.Model.Property
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Model.Terminals;

    #endregion

    /// <summary>
    /// The circuit of an input or output, with the terminals it is wired to (TerminalsValue, which
    /// is the element's TerminalUser). A copy has its own list of the same terminals.
    /// </summary>
    public class Circuit : ChoiceList<CircuitType>
    {
        private readonly User _User;

        public Circuit(IEnumerable<CircuitType> choices, CircuitType defaultValue, IEnumerable<Terminal> terminals = null)
            : base(PropertyType.Circuit, choices, defaultValue)
        {
            _User = new User(new List<Terminal>(terminals ?? Enumerable.Empty<Terminal>()));
        }

        public CircuitDescriptor CircuitValue
        {
            get { return new CircuitDescriptor(Value); }
        }

        /// <summary>The terminals wired, in the circuit's order.</summary>
        public List<Terminal> TerminalsValue
        {
            get { return (List<Terminal>)_User.Terminals; }
        }

        internal User TerminalUser
        {
            get { return _User; }
        }

        /// <summary>Sets the terminals and tells of the change.</summary>
        public void SetTerminals(IEnumerable<Terminal> terminals)
        {
            List<Terminal> list = terminals.ToList();
            TerminalsValue.Clear();
            TerminalsValue.AddRange(list);
            FirePropertyChanged("TerminalsValue");
        }

        /// <summary>Circuits match with the same type and the same terminals (slot and number) in order.</summary>
        public override bool DoesValueMatch(Base other)
        {
            var same = other as Circuit;
            Func<Terminal, string> key = t => t.Module.SlotNumber + ":" + t.Number;
            return same != null && same.Value == Value && same.TerminalsValue.Select(key).SequenceEqual(TerminalsValue.Select(key));
        }

        public override Base CreateCopy()
        {
            return new Circuit(Choices, Value, TerminalsValue);
        }
    }

    /// <summary>A time set in steps of Increment between its limits; Visible tells whether it applies now.</summary>
    public class TimeLimit : ValueOf<TimeSpan>, ITimeLimit
    {
        private bool _Visible = true;

        public TimeLimit(PropertyType type, TimeSpan initialValue, TimeSpan minimum, TimeSpan maximum, TimeSpan increment)
            : base(type, initialValue)
        {
            Minimum = minimum;
            Maximum = maximum;
            Increment = increment;
        }

        public TimeSpan Minimum { get; private set; }

        public TimeSpan Maximum { get; private set; }

        public TimeSpan Increment { get; private set; }

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                if (_Visible != value)
                {
                    _Visible = value;
                    FirePropertyChanged("Visible");
                }
            }
        }

        /// <summary>Whether the time lies within the limits and on a step.</summary>
        public bool IsAllowed(TimeSpan value)
        {
            return value >= Minimum && value <= Maximum && (Increment.Ticks == 0 || (value - Minimum).Ticks % Increment.Ticks == 0);
        }

        public override Base CreateCopy()
        {
            return new TimeLimit(Type, Value, Minimum, Maximum, Increment) { _Visible = _Visible };
        }
    }
}

namespace CALVAVO.Model.Property.Booleans
{
    /// <summary>The controller has analog inputs.</summary>
    public class HasAnalogInput : Boolean
    {
        public HasAnalogInput(bool value) : base(PropertyType.HasAnalogInput, value) { }
    }

    /// <summary>The controller has ISD chains.</summary>
    public class HasIsd : Boolean
    {
        public HasIsd(bool value) : base(PropertyType.HasIsd, value) { }
    }

    /// <summary>The controller has Ethernet.</summary>
    public class HasEthernet : Boolean
    {
        public HasEthernet(bool value) : base(PropertyType.HasEthernet, value) { }
    }

    /// <summary>The controller has a display.</summary>
    public class HasDisplay : Boolean
    {
        public HasDisplay(bool value) : base(PropertyType.DisplaySupport, value) { }
    }

    /// <summary>Expansion modules can be added to the controller.</summary>
    public class IsExpandable : Boolean
    {
        public IsExpandable(bool value) : base(PropertyType.IsExpandable, value) { }
    }

    /// <summary>A press control starts its stroke on a single signal.</summary>
    public class IsSingleSignalInitiation : Boolean
    {
        public IsSingleSignalInitiation(bool value) : base(PropertyType.IsSingleSignalInitiation, value) { }
    }

    /// <summary>Profinet is on; set with the network settings, not in the edit dialog.</summary>
    public class ProfinetEnabled : Boolean
    {
        public ProfinetEnabled(bool value) : base(PropertyType.ProfinetEnabled, value) { }
    }

    /// <summary>EtherCAT is on; set with the network settings, not in the edit dialog.</summary>
    public class EthercatEnabled : Boolean
    {
        public EthercatEnabled(bool value) : base(PropertyType.EthercatEnabled, value) { }
    }

    /// <summary>The analog input is the 24 V model; fixed by the device, not in the edit dialog.</summary>
    public class Is24VoltageModel : Boolean
    {
        public Is24VoltageModel(bool value) : base(PropertyType.Is24VoltageModel, value) { }
    }
}

namespace CALVAVO.Model.Property.TextStrings
{
    /// <summary>A note of several lines.</summary>
    public class Note : TextString
    {
        public Note(string value) : base(PropertyType.Note, value) { }

        public override Base CreateCopy()
        {
            return new Note(Value);
        }
    }
}

namespace CALVAVO.Model.Property.Enumerations
{
    #region Using Directives

    using System;
    using System.Linq;

    #endregion

    /// <summary>The voltage an active signal of a status output has.</summary>
    public class SignalConvention : ChoiceList<SignalConventionType>
    {
        public SignalConvention(SignalConventionType value)
            : base(PropertyType.SignalConvention, Enum.GetValues(typeof(SignalConventionType)).Cast<SignalConventionType>(), value) { }

        public override Base CreateCopy()
        {
            return new SignalConvention(Value);
        }
    }

    /// <summary>How a status output flashes.</summary>
    public class FlashingRate : ChoiceList<FlashingRateType>
    {
        public FlashingRate(FlashingRateType value)
            : base(PropertyType.FlashingRate, Enum.GetValues(typeof(FlashingRateType)).Cast<FlashingRateType>(), value) { }

        public override Base CreateCopy()
        {
            return new FlashingRate(Value);
        }
    }

    /// <summary>How an output behaves at power-up.</summary>
    public class PowerUpMode : ChoiceList<PowerUpType>
    {
        public PowerUpMode(PowerUpType value)
            : base(PropertyType.PowerUpMode, Enum.GetValues(typeof(PowerUpType)).Cast<PowerUpType>(), value) { }

        public override Base CreateCopy()
        {
            return new PowerUpMode(Value);
        }
    }

    /// <summary>The delay of a safety output.</summary>
    public class SafetyOutputDelay : Delay
    {
        public SafetyOutputDelay(TimeSpan lowerLimit, TimeSpan upperLimit, DelayType delayType, TimeSpan delayValue)
            : base(lowerLimit, upperLimit, delayType, delayValue) { }

        public override Base CreateCopy()
        {
            return new SafetyOutputDelay(LowerLimit, UpperLimit, DelayType, DelayValue);
        }
    }
}

namespace CALVAVO.Model.Property.ProjectObjects
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion

    /// <summary>The date of the project.</summary>
    public class ProjectDate : ValueOf<DateTime>
    {
        public ProjectDate(DateTime value) : base(PropertyType.ProjectDate, value) { }

        public override Base CreateCopy()
        {
            return new ProjectDate(Value);
        }
    }

    /// <summary>How many colors a press status output shows, from 1 to 3; its circuit must have terminals for them.</summary>
    public class PressControlColorConfig : Integer
    {
        public PressControlColorConfig(int value) : base(PropertyType.PressControlColorConfig, value, 1, 3) { }

        public override Base CreateCopy()
        {
            return new PressControlColorConfig(Value);
        }
    }

    /// <summary>
    /// The closed-loop outputs of a press control, each checked by the AVM input named (empty:
    /// none); with SQS nodes the press also has high and low outputs.
    /// </summary>
    public class ClosedLoopOutputs : Base
    {
        private readonly List<string> _AVMInputNames;
        private bool _HasSQSNodes;

        public ClosedLoopOutputs(IEnumerable<string> avmInputNames, bool hasSQSNodes) : base(PropertyType.ClosedLoopOutputs)
        {
            _AVMInputNames = avmInputNames.ToList();
            _HasSQSNodes = hasSQSNodes;
        }

        /// <summary>The AVM input of each closed-loop output, by full name.</summary>
        public IList<string> AVMInputNames
        {
            get { return _AVMInputNames.AsReadOnly(); }
        }

        public bool HasSQSNodes
        {
            get { return _HasSQSNodes; }
        }

        public void SetAVMInputName(int output, string name)
        {
            if (_AVMInputNames[output] != name)
            {
                _AVMInputNames[output] = name;
                FirePropertyChanged("AVMInputNames");
            }
        }

        /// <summary>An AVM input was renamed: the outputs it checks follow the new name.</summary>
        public void ChangeAVMInputName(string oldName, string newName)
        {
            for (int index = 0; index < _AVMInputNames.Count; index++)
            {
                if (_AVMInputNames[index] == oldName)
                {
                    SetAVMInputName(index, newName);
                }
            }
        }

        public void AddSQSNodes()
        {
            SetSQSNodes(true);
        }

        public void RemoveSQSNodes()
        {
            SetSQSNodes(false);
        }

        private void SetSQSNodes(bool value)
        {
            if (_HasSQSNodes != value)
            {
                _HasSQSNodes = value;
                FirePropertyChanged("HasSQSNodes");
            }
        }

        public override bool DoesValueMatch(Base other)
        {
            var same = other as ClosedLoopOutputs;
            return same != null && same._HasSQSNodes == _HasSQSNodes && same._AVMInputNames.SequenceEqual(_AVMInputNames);
        }

        public override Base CreateCopy()
        {
            return new ClosedLoopOutputs(_AVMInputNames, _HasSQSNodes);
        }
    }
}
