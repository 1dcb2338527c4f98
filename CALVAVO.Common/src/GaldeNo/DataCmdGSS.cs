namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// The controller's system status (the answer to READ_CONTROLLER_STATUS): the state of its XM
    /// card, whether its network password is one of the user's own, and its profile flags.
    /// </summary>
    public class DataCmdGSS
    {
        /// <summary>XM card: 0 none, 1 card, 2 card with configuration, 3 locked, 4 busy, 5 locked with configuration.</summary>
        public byte XMState { get; set; }

        /// <summary>1 the default network password, 2 a network password of the user's own.</summary>
        public byte passwordSecured { get; set; }

        /// <summary>Bit 0: the Ethernet interface is on, so CVE or LVE can be reached over the network.</summary>
        public ushort ProfileFlags { get; set; }

        public static DataCmdGSS Read(GaldeNoReader reader)
        {
            return new DataCmdGSS
            {
                XMState = reader.Byte(),
                passwordSecured = reader.Byte(),
                ProfileFlags = reader.UInt16()
            };
        }
    }
}
