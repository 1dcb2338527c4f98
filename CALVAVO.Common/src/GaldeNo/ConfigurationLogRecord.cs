using System;

namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// One entry of a controller's configuration log (CONFIGURATION_LOG_READ), with the fields of
    /// the CONFIG_LOG_ texts: its place in the log (1 the newest), the configuration's CRC and name,
    /// the user who wrote it, when, and whether it is the configuration now active.
    /// </summary>
    public class ConfigurationLogRecord
    {
        public ushort Order { get; set; }

        public uint CRC { get; set; }

        public byte UserNumber { get; set; }

        public DateTime DateTime { get; set; }

        public bool Active { get; set; }

        public string ConfigurationName { get; set; }

        public static ConfigurationLogRecord Read(GaldeNoReader reader)
        {
            return new ConfigurationLogRecord
            {
                Order = reader.UInt16(),
                CRC = reader.UInt32(),
                UserNumber = reader.Byte(),
                DateTime = reader.DateTime(),
                Active = reader.Bool(),
                ConfigurationName = reader.Ascii()
            };
        }
    }
}
