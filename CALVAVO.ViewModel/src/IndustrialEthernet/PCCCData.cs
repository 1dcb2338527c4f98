/*
 * Represents one virtual status output slot for PCCCVM. It ties the slot index and owning view
 * model to a ProtocolDataOutput built from that index. PCCCVM sets Function, LabelFunction,
 * HasItem and ShowFaultInfo once the item exists. ShowFaultInfo is held on the ProtocolDataOutput,
 * and the string properties read from it; the fault strings give null while fault display is off.
 * Equality compares owner identity, index and the settable values, and the hash covers only owner
 * and index.
 */
namespace CALVAVO.ViewModel.IndustrialEthernet
{
    using CALVAVO.ViewModel.Text;

    public class PCCCData : ViewModelBase
    {
        #region Fields

        private readonly PCCCVM _parent;
        private readonly int _index;
        private readonly ProtocolDataOutput _ProtocolData;

        #endregion

        #region Constructors

        public PCCCData(PCCCVM parent, int index)
        {
            _parent = parent;
            _index = index;

            // Constructed from the same index as the slot and never replaced, so it stays tied to
            // this Index.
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
        /// Delegates entirely to ProtocolData.ShowFaultData; setting it here or there changes the
        /// one shared value.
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
                return _ProtocolData.PCCC_Stat;
            }
        }

        public string FF
        {
            get
            {
                // With fault display off, null is returned in place of the stored fault flag; FI
                // below does the same.
                if (!ShowFaultInfo)
                {
                    return null;
                }

                return _ProtocolData.PCCC_FaultFlag;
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

                return _ProtocolData.PCCC_FaultIndex;
            }
        }

        public PCCCVM Parent
        {
            get
            {
                return _parent;
            }
        }

        #endregion

        #region Operators

        public static bool operator ==(PCCCData a, PCCCData b)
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

            // Requires the same PCCCVM instance plus matching index, text values and flags, so
            // differing flags make two items for one slot unequal.
            return ReferenceEquals(a._parent, b._parent)
                && a.Index.Equals(b.Index)
                && a.Function == b.Function
                && a.LabelFunction == b.LabelFunction
                && a.HasItem == b.HasItem
                && a.ShowFaultInfo == b.ShowFaultInfo;
        }

        public static bool operator !=(PCCCData a, PCCCData b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var rhs = obj as PCCCData;
            if (rhs == null)
            {
                return false;
            }

            // Ensure right hand side is of the same type.
            if (GetType() != rhs.GetType())
            {
                return false;
            }

            // Operator == ignores runtime type; the GetType check above is what rejects a subclass
            // instance.
            return this == rhs;
        }

        public override int GetHashCode()
        {
            // Hashes owner and index only; these always match for items equal under operator ==,
            // so the hash stays consistent while text and flags change.
            Common.HashHelper hash = Common.HashHelper.Start;
            hash = hash.Hash(_parent);
            return hash.Hash(Index);
        }

        #endregion
    }
}
