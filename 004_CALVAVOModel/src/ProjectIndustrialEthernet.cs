namespace CALVAVO.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Model.Property.Selections.ProfinetLocation;

    #endregion

    /// <summary>
    /// The industrial Ethernet and ISD side of a project.
    /// </summary>
    public partial class Project
    {
        /// <summary>Raised by OnIsdChanged when the devices of an ISD chain changed.</summary>
        public event EventHandler<IsdChangedEventArgs> IsdChanged;

        /// <summary>Tells that the devices of the chain (ISDInputsArr index) changed.</summary>
        public void OnIsdChanged(int index)
        {
            var handler = IsdChanged;
            if (handler != null)
            {
                handler(this, new IsdChangedEventArgs(index));
            }
        }

        /// <summary>Every place of the Profinet map, slot by slot, bit by bit.</summary>
        public IEnumerable<ProfinetLocationValue> QueryAllProfinetLocations()
        {
            return Enumerable.Range(0, ProfinetLocationValue.SLOTS)
                .SelectMany(slot => Enumerable.Range(0, ProfinetLocationValue.BITS).Select(bit => new ProfinetLocationValue(slot, bit)));
        }
    }

    /// <summary>The ISD chain whose devices changed.</summary>
    public class IsdChangedEventArgs : EventArgs
    {
        public IsdChangedEventArgs(int index)
        {
            Index = index;
        }

        /// <summary>The chain, as an ISDInputsArr index.</summary>
        public int Index { get; private set; }
    }
}
