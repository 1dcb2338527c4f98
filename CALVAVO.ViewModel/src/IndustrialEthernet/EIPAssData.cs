/*
 * Wraps one virtual status output slot for EIPAssembliesVM. It pairs the slot index and owning
 * view model with a ProtocolDataOutput built from that same index. The owner sets Function,
 * LabelFunction, HasItem and ShowFaultInfo after construction. ShowFaultInfo is not kept here but
 * on the ProtocolDataOutput, which the string properties also read through to; the fault strings
 * come back null while fault display is off. Equality compares owner identity, index and the four
 * settable values, while the hash uses only owner and index.
 */
namespace CALVAVO.ViewModel.IndustrialEthernet
{
    using CALVAVO.ViewModel.Text;

    public class EIPAssData : ViewModelBase
    {
        #region Fields

        private readonly EIPAssembliesVM _parent;
        private readonly int _index;
        /// <summary>
        /// Built once in the constructor from the index passed in and never replaced, so it always
        /// matches Index.
        /// </summary>
        private readonly ProtocolDataOutput _ProtocolData;

        #endregion

        #region Constructors

        public EIPAssData(EIPAssembliesVM parent, int index)
        {
            _parent = parent;
            _index = index;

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
        /// Has no backing field of its own: reads and writes go straight to
        /// ProtocolData.ShowFaultData, so changing either one changes both.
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

        public string VOS
        {
            get
            {
                return _ProtocolData.EIPAss_Stat;
            }
        }

        public string FF
        {
            get
            {
                // While fault display is off, the getter returns null instead of the stored flag;
                // FI below follows the same rule.
                if (!ShowFaultInfo)
                {
                    return null;
                }

                return _ProtocolData.EIPAss_FaultFlag;
            }
        }

        public string FI
        {
            get
            {
                if (!ShowFaultInfo)
                {
                    return null;
                }

                return _ProtocolData.EIPAss_FaultIndex;
            }
        }

        public EIPAssembliesVM Parent
        {
            get
            {
                return _parent;
            }
        }

        #endregion

        #region Operators

        public static bool operator ==(EIPAssData a, EIPAssData b)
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

            // The owner must be the very same instance; the other values are compared by value,
            // with Function and LabelFunction going through TextVM's == operator. Two items for
            // the same slot whose flags differ are therefore unequal.
            return ReferenceEquals(a._parent, b._parent)
                && a.Index.Equals(b.Index)
                && a.Function == b.Function
                && a.LabelFunction == b.LabelFunction
                && a.HasItem == b.HasItem
                && a.ShowFaultInfo == b.ShowFaultInfo;
        }

        public static bool operator !=(EIPAssData a, EIPAssData b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var rhs = obj as EIPAssData;
            if (rhs == null)
            {
                return false;
            }

            // Ensure right hand side is of the same type.
            if (GetType() != rhs.GetType())
            {
                return false;
            }

            // Operator == ignores runtime type, so the GetType check above is what keeps a derived
            // instance from equalling a base one here.
            return this == rhs;
        }

        public override int GetHashCode()
        {
            // Only owner and index feed the hash; any two items equal under operator == share
            // both, so equal items hash alike and the hash stays fixed while Function or the flags
            // change.
            Common.HashHelper hash = Common.HashHelper.Start;
            hash = hash.Hash(_parent);
            return hash.Hash(Index);
        }

        #endregion
    }
}
