namespace CALVAVO.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Model.Element;
    using CALVAVO.Model.Property;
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

        /// <summary>Whether the chain holds as many ISD inputs, the one given aside, as it takes.</summary>
        public bool IsIsdChainFull(int chain, Element.Base except)
        {
            return IsdInputsOn(chain).Count(i => i != except) >= Constants.MAXIMUM_ISD_DEVICES_PER_CHAIN;
        }

        private IEnumerable<Input> IsdInputsOn(int chain)
        {
            return ISDInputs.Where(i => i.Properties.ISDChannel != null && i.Properties.ISDChannel.Value == chain);
        }

        /// <summary>
        /// Keeps ISDInputsArr in step with an ISD input just added (no properties before), renamed,
        /// moved to another chain or deleted (no longer among the inputs): its device, with the type
        /// it had (Unknown when new), stands under the input's name on the input's chain, in the
        /// order of the inputs. IsdChanged tells of each chain touched.
        /// </summary>
        private void KeepIsdChainsInStep(Element.Base input, Owner before)
        {
            if (input.Type != ElementType.ISD)
            {
                return;
            }
            Integer oldChain = before != null ? before.ISDChannel : null, chain = input.Properties.ISDChannel;
            ISDInput device = oldChain != null ? _ISDInputsArr[oldChain.Value].FirstOrDefault(d => d.NodeName == before.Name.Value) : null;
            if (device != null)
            {
                _ISDInputsArr[oldChain.Value].Remove(device);
            }
            if (chain != null && _Inputs.Contains(input as Input))
            {
                device = device ?? new ISDInput(null, IsdNodeType.Unknown);
                device.NodeName = input.Properties.Name.Value;
                int place = IsdInputsOn(chain.Value).TakeWhile(i => i != input).Count();
                _ISDInputsArr[chain.Value].Insert(Math.Min(place, _ISDInputsArr[chain.Value].Count), device);
            }
            foreach (int touched in new[] { oldChain, chain }.Where(c => c != null).Select(c => c.Value).Distinct())
            {
                OnIsdChanged(touched);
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
