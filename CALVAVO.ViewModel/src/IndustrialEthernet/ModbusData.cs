/*
 * Holds one virtual status output slot for ModbusVM. It pairs the slot index and owning view model
 * with a ProtocolDataOutput created from the same index. ModbusVM fills Function, LabelFunction,
 * HasItem and ShowFaultInfo after construction. ShowFaultInfo lives on the ProtocolDataOutput, and
 * every string property reads through to it, with separate discrete and 3x4x values. The three
 * fault strings are null whenever fault display is off. Equality checks owner identity, index and
 * the settable values, while hashing uses owner and index alone.
 */
namespace CALVAVO.ViewModel.IndustrialEthernet
{
    using CALVAVO.ViewModel.Text;

    public class ModbusData : ViewModelBase
    {
        #region Fields

        private readonly ModbusVM _parent;
        private readonly int _index;
        private readonly ProtocolDataOutput _ProtocolData;

        #endregion

        #region Constructors

        public ModbusData(ModbusVM parent, int index)
        {
            _parent = parent;
            _index = index;

            // Created from the same index as the slot, and never reassigned afterwards, so its
            // values always belong to this Index.
            _ProtocolData = new ProtocolDataOutput(index);
        }

        #endregion

        #region Properties

        public int Index
        {
            get
            {
                return _index;
            }
        }

        public ProtocolDataOutput ProtocolData
        {
            get
            {
                return _ProtocolData;
            }
        }

        public TextVM Function { get; set; }

        public TextVM LabelFunction { get; set; }

        private bool _HasItem;

        public bool HasItem
        {
            get
            {
                return _HasItem;
            }
            set
            {
                _HasItem = value;
            }
        }

        /// <summary>
        /// Stored only in ProtocolData.ShowFaultData; there is no local copy, so the flag seen here
        /// and on ProtocolData can never disagree.
        /// </summary>
        public bool ShowFaultInfo
        {
            get
            {
                return ProtocolData.ShowFaultData;
            }
            set
            {
                ProtocolData.ShowFaultData = value;
            }
        }

        public string VSO
        {
            get
            {
                return _ProtocolData.Name;
            }
        }

        public string VOSDiscrete
        {
            get
            {
                return _ProtocolData.Modbus_StatDiscrete;
            }
        }

        public string VOS3X4X
        {
            get
            {
                return _ProtocolData.Modbus_Stat3x4x;
            }
        }

        public string FFDiscrete
        {
            get
            {
                // Returns null rather than the stored discrete fault value while fault display is
                // off; FF3X4X and FI3X4X below apply the same check.
                if (!ShowFaultInfo)
                {
                    return null;
                }

                return _ProtocolData.Modbus_FaultDiscrete;
            }
        }

        public string FF3X4X
        {
            get
            {
                if (!ShowFaultInfo)
                {
                    return null;
                }

                return _ProtocolData.Modbus_Fault3x4x;
            }
        }

        public string FI3X4X
        {
            get
            {
                if (!ShowFaultInfo)
                {
                    return null;
                }

                return _ProtocolData.Modbus_FaultIndex;
            }
        }

        public ModbusVM Parent
        {
            get
            {
                return _parent;
            }
        }

        #endregion

        #region Operators

        public static bool operator ==(ModbusData a, ModbusData b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // The owner has to be the identical ModbusVM instance, and index, both text values and
            // both flags must also match. So the same slot loaded with different flags compares
            // unequal.
            return ReferenceEquals(a._parent, b._parent)
                && a.Index.Equals(b.Index)
                && a.Function == b.Function
                && a.LabelFunction == b.LabelFunction
                && a.HasItem == b.HasItem
                && a.ShowFaultInfo == b.ShowFaultInfo;
        }

        public static bool operator !=(ModbusData a, ModbusData b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var rhs = obj as ModbusData;
            if (rhs == null)
            {
                return false;
            }

            // Ensure right hand side is of the same type.
            if (GetType() != rhs.GetType())
            {
                return false;
            }

            // Because operator == does not look at runtime type, the GetType check above is what
            // keeps a subclass instance from equalling a ModbusData.
            return this == rhs;
        }

        public override int GetHashCode()
        {
            // Only owner and index are hashed; items equal under operator == always share both, so
            // equal items get equal hashes even after their text or flags are changed.
            Common.HashHelper hash = Common.HashHelper.Start;
            hash = hash.Hash(_parent);
            return hash.Hash(Index);
        }

        #endregion
    }
}
