// Stand-in for the safety controller, a device this machine lacks. See README.md, "Stand-ins".
using System;
using CALVAVO.GaldeNo;
using CALVAVO.Model.Property;
using CALVAVO.Networking;

namespace CALVAVO.ControllerStandIn
{
    /// <summary>
    /// The network settings a controller keeps, in the 32 bytes NETWORK_SETTINGS_READ and
    /// NETWORK_SETTINGS_WRITE carry: IP, mask and gateway, Ethernet enabled, link option, the Modbus
    /// and EIP/PCCC data formats, actuation code, network timeout, quick-set-IP flag, CVE and LVE.
    /// </summary>
    internal class NetworkSettings
    {
        #region Public Members

        public byte[] IPAddress { get; private set; }

        public byte[] SubnetMask { get; private set; }

        public byte[] GatewayAddress { get; private set; }

        public bool EthernetEnabled { get; private set; }

        public byte[] LinkOption { get; private set; }

        public bool ModbusSwapCharacterBytes { get; private set; }

        public byte ModbusNumericalFormat32Bit { get; private set; }

        public bool EipSwapCharacterBytes { get; private set; }

        public byte EipNumericalFormat32Bit { get; private set; }

        public byte EipStringLengthType { get; private set; }

        public int ActuationCode { get; private set; }

        public bool NetworkTimeoutEnabled { get; private set; }

        public int NetworkTimeoutMilliseconds { get; private set; }

        public bool QuickSetIPFlag { get; private set; }

        public bool CveEnabled { get; private set; }

        public bool LveEnabled { get; private set; }

        /// <summary>
        /// The settings held by network properties, encoded as BinaryProject writes them to an
        /// .xcc file (LinkOption.SerializeToByteArray, the enums as their values).
        /// </summary>
        public static NetworkSettings FromProperties(Owner properties)
        {
            var ethernet = properties.EthernetSettings;
            return new NetworkSettings
            {
                IPAddress = ethernet.IPAddress.AddressBytes,
                SubnetMask = ethernet.SubnetMask.AddressBytes,
                GatewayAddress = ethernet.GatewayAddress.AddressBytes,
                EthernetEnabled = ethernet.EthernetEnabled,
                LinkOption = new LinkOption(ethernet.LinkOption).SerializeToByteArray(),
                ModbusSwapCharacterBytes = properties.ModbusSettings.SwapCharacterBytes,
                ModbusNumericalFormat32Bit = (byte)properties.ModbusSettings.NumericalFormat32Bit,
                EipSwapCharacterBytes = properties.EIPPCCCSettings.SwapCharacterBytes,
                EipNumericalFormat32Bit = (byte)properties.EIPPCCCSettings.NumericalFormat32Bit,
                EipStringLengthType = (byte)properties.EIPPCCCSettings.StringLengthType,
                ActuationCode = properties.ActuationCode.Value,
                NetworkTimeoutEnabled = properties.NetworkTimeout.Enabled,
                NetworkTimeoutMilliseconds = (int)properties.NetworkTimeout.Value.TotalMilliseconds,
                QuickSetIPFlag = ethernet.QuickSetIPFlag,
                CveEnabled = ethernet.CveEnabled,
                LveEnabled = ethernet.LveEnabled
            };
        }

        /// <summary>Reads the 32 bytes; throws EndOfStreamException when they are not all there.</summary>
        public static NetworkSettings Read(GaldeNoReader reader)
        {
            return new NetworkSettings
            {
                IPAddress = reader.Bytes(4),
                SubnetMask = reader.Bytes(4),
                GatewayAddress = reader.Bytes(4),
                EthernetEnabled = reader.Bool(),
                LinkOption = reader.Bytes(2),
                ModbusSwapCharacterBytes = reader.Bool(),
                ModbusNumericalFormat32Bit = reader.Byte(),
                EipSwapCharacterBytes = reader.Bool(),
                EipNumericalFormat32Bit = reader.Byte(),
                EipStringLengthType = reader.Byte(),
                ActuationCode = reader.Int32(),
                NetworkTimeoutEnabled = reader.Bool(),
                NetworkTimeoutMilliseconds = reader.Int32(),
                QuickSetIPFlag = reader.Bool(),
                CveEnabled = reader.Bool(),
                LveEnabled = reader.Bool()
            };
        }

        public void Write(GaldeNoWriter writer)
        {
            writer.Bytes(IPAddress).Bytes(SubnetMask).Bytes(GatewayAddress)
                .Bool(EthernetEnabled).Bytes(LinkOption)
                .Bool(ModbusSwapCharacterBytes).Byte(ModbusNumericalFormat32Bit)
                .Bool(EipSwapCharacterBytes).Byte(EipNumericalFormat32Bit).Byte(EipStringLengthType)
                .Int32(ActuationCode).Bool(NetworkTimeoutEnabled).Int32(NetworkTimeoutMilliseconds)
                .Bool(QuickSetIPFlag).Bool(CveEnabled).Bool(LveEnabled);
        }

        /// <summary>The settings the console shows.</summary>
        public override string ToString()
        {
            return "IP " + new IPv4Address(IPAddress).Text + ", mask " + new IPv4Address(SubnetMask).Text
                + ", gateway " + new IPv4Address(GatewayAddress).Text
                + ", Ethernet " + OnOff(EthernetEnabled) + ", CVE " + OnOff(CveEnabled) + ", LVE " + OnOff(LveEnabled)
                + ", actuation code " + ActuationCode
                + ", timeout " + (NetworkTimeoutEnabled ? NetworkTimeoutMilliseconds + " ms" : "off");
        }

        #endregion

        #region Private Members

        private static string OnOff(bool value)
        {
            return value ? "on" : "off";
        }

        #endregion
    }
}
