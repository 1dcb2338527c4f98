/*
 * Defines the network property kinds. Composite is the base for settings made of several fields:
 * its Set helper raises a change under the field's name only when the value differs, and
 * DoesValueMatch compares two settings of the same class field by field in the order Fields gives.
 * EthernetSettings, ModbusSettings and EIPPCCCSettings are such composites, while ActuationCode
 * and NetworkTimeout wrap a single value, with NetworkTimeout adding an enabled flag. Each
 * CreateCopy writes the private fields directly, so building a copy raises no change events.
 */
namespace CALVAVO.Model.Property
{
    #region Using Directives

    using System;
    using CALVAVO.Networking;

    #endregion

    /// <summary>Order in which a 32-bit value is put into two 16-bit registers; the value is what the controller stores.</summary>
    public enum NumericalFormat32Bit
    {
        /// <summary>
        /// The numbers are explicit because they are the stored values; renumbering changes what
        /// existing values mean.
        /// </summary>
        LongIntegerToRegisterFirst = 0,
        RegisterToLongIntegerFirst = 1
    }

    /// <summary>How the length of a string is told; the value is what the controller stores.</summary>
    public enum StringLengthType
    {
        /// <summary>
        /// Explicit for the same reason: 0 and 1 are the stored values.
        /// </summary>
        NullTerminated = 0,
        DisplayLength = 1
    }

    /// <summary>
    /// A property made of several fields; any field change is raised under the field's name.
    /// </summary>
    public abstract class Composite : Base
    {
        protected Composite(PropertyType type) : base(type)
        {
        }

        /// <summary>
        /// Uses the static object.Equals, so two nulls count as equal and a null compared with a
        /// value counts as a change; an equal value leaves the field alone and raises nothing.
        /// </summary>
        protected void Set<T>(ref T field, T value, string name)
        {
            if (!Equals(field, value))
            {
                field = value;
                FirePropertyChanged(name);
            }
        }

        /// <summary>The fields that make up the value, in a fixed order.</summary>
        protected abstract object[] Fields { get; }

        /// <summary>
        /// Anything other than the exact same class fails at once. Otherwise fields are compared by
        /// position: IPv4Address through DoesMatch, everything else through Equals. For example,
        /// two EthernetSettings that differ only in ControllerName fail at index 8.
        /// </summary>
        public override bool DoesValueMatch(Base other)
        {
            var same = other as Composite;
            if (same == null || same.GetType() != GetType())
            {
                return false;
            }
            // Both arrays come from the same class, so they have the same length and layout, which
            // the index loop and the cast below rely on.
            object[] mine = Fields, theirs = same.Fields;
            for (int index = 0; index < mine.Length; index++)
            {
                var address = mine[index] as IPv4Address;
                if (address != null ? !address.DoesMatch((IPv4Address)theirs[index]) : !Equals(mine[index], theirs[index]))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>The controller's own Ethernet port settings.</summary>
    public class EthernetSettings : Composite
    {
        /// <summary>
        /// Each instance gets its own address objects, built from the defaults' numeric values,
        /// rather than references to the shared default objects.
        /// </summary>
        private IPv4Address _IPAddress = new IPv4Address(IPv4Address.DefaultIPAddress.AsUINT);
        private IPv4Address _SubnetMask = new IPv4Address(IPv4Address.DefaultSubnetMask.AsUINT);
        private IPv4Address _GatewayAddress = new IPv4Address();
        private bool _EthernetEnabled;
        private LinkOptionType _LinkOption = LinkOptionType.AUTO_NEGOTIATE;
        private bool _QuickSetIPFlag;
        private bool _CveEnabled;
        private bool _LveEnabled;
        private string _ControllerName = string.Empty;

        public EthernetSettings() : base(PropertyType.EthernetSettings)
        {
        }

        public IPv4Address IPAddress { get { return _IPAddress; } set { Set(ref _IPAddress, value, "IPAddress"); } }

        public IPv4Address SubnetMask { get { return _SubnetMask; } set { Set(ref _SubnetMask, value, "SubnetMask"); } }

        public IPv4Address GatewayAddress { get { return _GatewayAddress; } set { Set(ref _GatewayAddress, value, "GatewayAddress"); } }

        public bool EthernetEnabled { get { return _EthernetEnabled; } set { Set(ref _EthernetEnabled, value, "EthernetEnabled"); } }

        public LinkOptionType LinkOption { get { return _LinkOption; } set { Set(ref _LinkOption, value, "LinkOption"); } }

        public bool QuickSetIPFlag { get { return _QuickSetIPFlag; } set { Set(ref _QuickSetIPFlag, value, "QuickSetIPFlag"); } }

        public bool CveEnabled { get { return _CveEnabled; } set { Set(ref _CveEnabled, value, "CveEnabled"); } }

        public bool LveEnabled { get { return _LveEnabled; } set { Set(ref _LveEnabled, value, "LveEnabled"); } }

        public string ControllerName { get { return _ControllerName; } set { Set(ref _ControllerName, value, "ControllerName"); } }

        protected override object[] Fields
        {
            // Add any new field here as well, keeping the order; DoesValueMatch compares only what
            // this array lists, by position.
            get { return new object[] { _IPAddress, _SubnetMask, _GatewayAddress, _EthernetEnabled, _LinkOption, _QuickSetIPFlag, _CveEnabled, _LveEnabled, _ControllerName }; }
        }

        public override Base CreateCopy()
        {
            // Addresses are rebuilt from their numeric values so the copy shares no address
            // objects with the original; the other fields are value types or strings.
            return new EthernetSettings
            {
                _IPAddress = new IPv4Address(_IPAddress.AsUINT),
                _SubnetMask = new IPv4Address(_SubnetMask.AsUINT),
                _GatewayAddress = new IPv4Address(_GatewayAddress.AsUINT),
                _EthernetEnabled = _EthernetEnabled,
                _LinkOption = _LinkOption,
                _QuickSetIPFlag = _QuickSetIPFlag,
                _CveEnabled = _CveEnabled,
                _LveEnabled = _LveEnabled,
                _ControllerName = _ControllerName
            };
        }
    }

    /// <summary>How Modbus/TCP data is laid out.</summary>
    public class ModbusSettings : Composite
    {
        private bool _SwapCharacterBytes;
        /// <summary>
        /// The default is RegisterToLongIntegerFirst, stored value 1.
        /// </summary>
        private NumericalFormat32Bit _NumericalFormat32Bit = NumericalFormat32Bit.RegisterToLongIntegerFirst;

        public ModbusSettings() : base(PropertyType.ModbusSettings)
        {
        }

        public bool SwapCharacterBytes { get { return _SwapCharacterBytes; } set { Set(ref _SwapCharacterBytes, value, "SwapCharacterBytes"); } }

        public NumericalFormat32Bit NumericalFormat32Bit { get { return _NumericalFormat32Bit; } set { Set(ref _NumericalFormat32Bit, value, "NumericalFormat32Bit"); } }

        protected override object[] Fields
        {
            get { return new object[] { _SwapCharacterBytes, _NumericalFormat32Bit }; }
        }

        public override Base CreateCopy()
        {
            return new ModbusSettings { _SwapCharacterBytes = _SwapCharacterBytes, _NumericalFormat32Bit = _NumericalFormat32Bit };
        }
    }

    /// <summary>How EtherNet/IP and PCCC data is laid out.</summary>
    public class EIPPCCCSettings : Composite
    {
        private bool _SwapCharacterBytes;
        private NumericalFormat32Bit _NumericalFormat32Bit = NumericalFormat32Bit.RegisterToLongIntegerFirst;
        /// <summary>
        /// The default is DisplayLength, stored value 1.
        /// </summary>
        private StringLengthType _StringLengthType = StringLengthType.DisplayLength;

        public EIPPCCCSettings() : base(PropertyType.EIPPCCCSettings)
        {
        }

        public bool SwapCharacterBytes { get { return _SwapCharacterBytes; } set { Set(ref _SwapCharacterBytes, value, "SwapCharacterBytes"); } }

        public NumericalFormat32Bit NumericalFormat32Bit { get { return _NumericalFormat32Bit; } set { Set(ref _NumericalFormat32Bit, value, "NumericalFormat32Bit"); } }

        public StringLengthType StringLengthType { get { return _StringLengthType; } set { Set(ref _StringLengthType, value, "StringLengthType"); } }

        protected override object[] Fields
        {
            get { return new object[] { _SwapCharacterBytes, _NumericalFormat32Bit, _StringLengthType }; }
        }

        public override Base CreateCopy()
        {
            return new EIPPCCCSettings { _SwapCharacterBytes = _SwapCharacterBytes, _NumericalFormat32Bit = _NumericalFormat32Bit, _StringLengthType = _StringLengthType };
        }
    }

    /// <summary>The code a network peer must send to actuate virtual inputs.</summary>
    public class ActuationCode : ValueOf<int>
    {
        public ActuationCode(int initialValue) : base(PropertyType.ActuationCode, initialValue)
        {
        }

        public override Base CreateCopy()
        {
            // The copy keeps the current code.
            return new ActuationCode(Value);
        }
    }

    /// <summary>Whether a silent network peer is treated as lost, and after how long.</summary>
    public class NetworkTimeout : ValueOf<TimeSpan>
    {
        private bool _Enabled;

        /// <summary>
        /// The enabled flag is stored without raising a change; only later changes through Enabled
        /// are announced.
        /// </summary>
        public NetworkTimeout(bool enabled, TimeSpan timeout) : base(PropertyType.NetworkTimeout, timeout)
        {
            _Enabled = enabled;
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                // Raises only on a real change, the same rule Composite.Set follows.
                if (_Enabled != value)
                {
                    _Enabled = value;
                    FirePropertyChanged("Enabled");
                }
            }
        }

        public override bool DoesValueMatch(Base other)
        {
            var same = other as NetworkTimeout;
            // Both the flag and the timeout must agree: two 2-second timeouts, one of them
            // disabled, do not match.
            return same != null && same._Enabled == _Enabled && base.DoesValueMatch(other);
        }

        public override Base CreateCopy()
        {
            return new NetworkTimeout(_Enabled, Value);
        }
    }
}
