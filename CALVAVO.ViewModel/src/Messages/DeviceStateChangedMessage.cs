/*
 * Messenger payloads for live mode. One carries the state of an element or of a set of
 * connections, the monitor that produced it, and six status bits. The other carries an element's
 * running timer. Every property has a private setter assigned only in the constructor, so a
 * message does not change after it is sent.
 */
using System.Collections.Generic;
using CALVAVO.Model.Functional;
using CALVAVO.Model.Services;

namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Tells the live state of an element or of connections (live mode). Sent with IsLive false
    /// and neither, it clears every state shown from that monitor.
    /// </summary>
    public class DeviceStateChangedMessage
    {
        /// <summary>
        /// All six bit states default to false, so a sender passes only the bits that are set.
        /// Element and Connections may both be null when the message clears a monitor's states.
        /// </summary>
        public DeviceStateChangedMessage(bool isLive, OperatingStateType state, Model.Element.Base element, IEnumerable<Connection> connections, IFunctionalMonitor monitor,
            bool bitStateControl = false, bool bitStateLive = false, bool bitStateFault = false, bool bitStateAlternate1 = false, bool bitStateAlternate2 = false, bool bitStateAlternate3 = false)
        {
            IsLive = isLive;
            State = state;
            Element = element;
            Connections = connections;
            Monitor = monitor;
            BitStateControl = bitStateControl;
            BitStateLive = bitStateLive;
            BitStateFault = bitStateFault;
            BitStateAlternate1 = bitStateAlternate1;
            BitStateAlternate2 = bitStateAlternate2;
            BitStateAlternate3 = bitStateAlternate3;
        }

        public bool IsLive { get; private set; }

        public OperatingStateType State { get; private set; }

        public Model.Element.Base Element { get; private set; }

        public IEnumerable<Connection> Connections { get; private set; }

        public IFunctionalMonitor Monitor { get; private set; }

        public bool BitStateControl { get; private set; }

        public bool BitStateLive { get; private set; }

        public bool BitStateFault { get; private set; }

        public bool BitStateAlternate1 { get; private set; }

        public bool BitStateAlternate2 { get; private set; }

        public bool BitStateAlternate3 { get; private set; }
    }

    /// <summary>Tells the time of an element's running timer (live mode).</summary>
    public class UpdateTimerProgressMessage
    {
        public UpdateTimerProgressMessage(ElementTimer elementTimer)
        {
            ElementTimer = elementTimer;
        }

        public ElementTimer ElementTimer { get; private set; }
    }
}
