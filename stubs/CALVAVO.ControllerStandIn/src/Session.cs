// Stand-in for the safety controller, a device this machine lacks. See README.md, "Stand-ins".
using System;
using CALVAVO.GaldeNo;

namespace CALVAVO.ControllerStandIn
{
    /// <summary>The transport a link came in on; its value is the source ID of the fault-log entries it causes.</summary>
    internal enum LinkKind : byte
    {
        Serial = 0,
        Tcp = 1,
        Tls = 2
    }

    /// <summary>
    /// What the controller keeps per link: the user logged in over the network, the user in
    /// configuration mode (0 for none, else 1 to 3) and live mode. All end with the link.
    /// </summary>
    internal class Session
    {
        public Session(LinkKind kind, string name, Action close)
        {
            Kind = kind;
            Name = name;
            Close = close;
        }

        public LinkKind Kind { get; private set; }

        /// <summary>How the console names the link.</summary>
        public string Name { get; private set; }

        /// <summary>Ends the link (a restart ends every network link).</summary>
        public Action Close { get; private set; }

        /// <summary>TCP and TLS links must log in before most requests.</summary>
        public bool IsNetwork
        {
            get { return Kind != LinkKind.Serial; }
        }

        public int LoginUser { get; set; }

        public int ConfigurationUser { get; set; }

        /// <summary>Set by SYSTEM_RESET: the controller restarts once its answer is sent.</summary>
        public bool RestartRequested { get; set; }

        /// <summary>
        /// Live mode: the START request whose sequence the state frames carry, from when its answer
        /// is sent (Links); null when live mode is off.
        /// </summary>
        public GaldeNoFrame LiveStart { get; set; }

        /// <summary>Set by START, cleared by END: live mode asked for.</summary>
        public bool Live { get; set; }

        /// <summary>Live mode's ISD choice: the chains reported (a bit each), and the chain and device reported in detail.</summary>
        public uint IsdChains { get; set; }

        public uint IsdChain { get; set; }

        public uint IsdDevice { get; set; }

        /// <summary>Forgets the login, configuration mode and live mode, as a lost link or a restart does.</summary>
        public void Reset()
        {
            LoginUser = 0;
            ConfigurationUser = 0;
            RestartRequested = false;
            Live = false;
            LiveStart = null;
        }
    }
}
