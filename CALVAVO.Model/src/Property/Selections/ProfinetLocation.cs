namespace CALVAVO.Model.Property.Selections.ProfinetLocation
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// One place of the Profinet map: a bit of one of the slots, each slot a 32-bit word. Places
    /// with the same slot and bit are equal.
    /// </summary>
    public class ProfinetLocationValue : IEquatable<ProfinetLocationValue>
    {
        /// <summary>Slots of the map.</summary>
        public const int SLOTS = 12;

        /// <summary>Bits of a slot.</summary>
        public const int BITS = 32;

        public ProfinetLocationValue(int group, int index)
        {
            Group = group;
            Index = index;
        }

        /// <summary>The slot, from 0.</summary>
        public int Group { get; private set; }

        /// <summary>The bit in the slot, from 0.</summary>
        public int Index { get; private set; }

        /// <summary>The slot as the user sees it, from 1.</summary>
        public int UserSlot
        {
            get { return Group + 1; }
        }

        /// <summary>The bit as the user sees it.</summary>
        public int UserBit
        {
            get { return Index; }
        }

        public static bool operator ==(ProfinetLocationValue a, ProfinetLocationValue b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(ProfinetLocationValue a, ProfinetLocationValue b)
        {
            return !(a == b);
        }

        public bool Equals(ProfinetLocationValue other)
        {
            return !ReferenceEquals(other, null) && other.Group == Group && other.Index == Index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ProfinetLocationValue);
        }

        public override int GetHashCode()
        {
            return Group * BITS + Index;
        }

        public override string ToString()
        {
            return UserSlot + ":" + UserBit;
        }
    }

    /// <summary>The place of a virtual status output in the Profinet map.</summary>
    public class ProfinetLocationSelection : ValueOf<ProfinetLocationValue>
    {
        public ProfinetLocationSelection(ProfinetLocationValue initialValue) : base(PropertyType.ProfinetLocation, initialValue)
        {
        }

        public override Base CreateCopy()
        {
            return new ProfinetLocationSelection(Value);
        }
    }
}
