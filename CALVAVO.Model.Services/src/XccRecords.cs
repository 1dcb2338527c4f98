namespace CALVAVO.Model.Services
{
    #region Using Directives

    using System;
    using System.Text;
    using CALVAVO.Device;
    using CALVAVO.Model.Property;

    #endregion

    /// <summary>Kinds of record that follow the fixed part of an .xcc file.</summary>
    public enum RecordType_t : ushort
    {
        XCC_ADDED_NETWORK_SETTINGS = 1,
        XCC_CONTROLLER_NAME = 2,
        XCC_FLEXBLOCK_1 = 3,
        XCC_END_CRC = 4
    }

    /// <summary>CRC-32 (the zip and Ethernet one) over .xcc records and files.</summary>
    public static class CrcOp
    {
        private static readonly uint[] _Table = CreateTable();

        public static UInt32 Whole_crc(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc = _Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return ~crc;
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }

    /// <summary>
    /// The head of one .xcc record: its type, the size of the data that follows and the data's CRC.
    /// The end record's CRC is the CRC of the whole file before it.
    /// </summary>
    public class XCC_records
    {
        public const int RECORD_SIZE = 8;

        public XCC_records(RecordType_t type, ushort size = 0, uint crc = 0)
        {
            Type = type;
            Size = size;
            CRC = crc;
        }

        public XCC_records(byte[] binaryImage)
        {
            if (binaryImage == null || binaryImage.Length != RECORD_SIZE)
            {
                throw new ArgumentException("A record head is " + RECORD_SIZE + " bytes", "binaryImage");
            }
            Type = (RecordType_t)BitConverter.ToUInt16(binaryImage, 0);
            Size = BitConverter.ToUInt16(binaryImage, 2);
            CRC = BitConverter.ToUInt32(binaryImage, 4);
        }

        public RecordType_t Type { get; private set; }

        public ushort Size { get; private set; }

        public uint CRC { get; private set; }

        public byte[] BinaryImage
        {
            get
            {
                var image = new byte[RECORD_SIZE];
                BitConverter.GetBytes((ushort)Type).CopyTo(image, 0);
                BitConverter.GetBytes(Size).CopyTo(image, 2);
                BitConverter.GetBytes(CRC).CopyTo(image, 4);
                return image;
            }
        }
    }

    /// <summary>Data of an .xcc record, checked against the CRC its record head gives.</summary>
    public abstract class XccRecordData
    {
        /// <summary>False when the data read does not match its record's CRC.</summary>
        public bool valid { get; protected set; }

        public abstract byte[] BinaryImage { get; }

        public ushort size
        {
            get { return (ushort)BinaryImage.Length; }
        }

        public uint crc
        {
            get { return CrcOp.Whole_crc(BinaryImage); }
        }

        protected void Check(byte[] data, uint expectedCrc)
        {
            valid = CrcOp.Whole_crc(data) == expectedCrc;
        }
    }

    /// <summary>The network settings that the fixed part of an .xcc file leaves out: CVE and LVE.</summary>
    public class AdditionalNWSettings : XccRecordData
    {
        private bool _cveEnabled;
        private bool _lveEnabled;

        public AdditionalNWSettings()
        {
            valid = true;
        }

        public AdditionalNWSettings(byte[] data, uint crc)
        {
            Check(data, crc);
            if (valid)
            {
                _cveEnabled = data.Length > 0 && data[0] != 0;
                _lveEnabled = data.Length > 1 && data[1] != 0;
            }
        }

        public override byte[] BinaryImage
        {
            get { return new[] { (byte)(_cveEnabled ? 1 : 0), (byte)(_lveEnabled ? 1 : 0) }; }
        }

        /// <summary>Takes the settings from the network properties.</summary>
        public void get_settings(Owner ethernetProperties)
        {
            _cveEnabled = ethernetProperties.EthernetSettings.CveEnabled;
            _lveEnabled = ethernetProperties.EthernetSettings.LveEnabled;
        }

        /// <summary>Puts the settings into the network properties, and gives them back.</summary>
        public Owner apply_settings(Owner ethernetProperties)
        {
            ethernetProperties.EthernetSettings.CveEnabled = _cveEnabled;
            ethernetProperties.EthernetSettings.LveEnabled = _lveEnabled;
            return ethernetProperties;
        }
    }

    /// <summary>The controller's name, in ASCII.</summary>
    public class ControllerName : XccRecordData
    {
        public ControllerName()
        {
            Value = string.Empty;
            valid = true;
        }

        public ControllerName(byte[] data, uint crc)
        {
            Check(data, crc);
            Value = valid ? Encoding.ASCII.GetString(data) : string.Empty;
        }

        public string Value { get; set; }

        public override byte[] BinaryImage
        {
            get { return Encoding.ASCII.GetBytes(Value ?? string.Empty); }
        }
    }

    /// <summary>Flex block 1 as an .xcc record.</summary>
    public class FlexBlockHandler : XccRecordData
    {
        private uint _whole_data_crc;

        public FlexBlockHandler()
        {
            block1 = new FlexBlock1();
        }

        public FlexBlockHandler(byte[] data, uint crc) : this()
        {
            Check(data, crc);
            if (valid)
            {
                block1.SetBlock1Buffer(data, (uint)Math.Min(data.Length, FlexBlock1.FLEX_BLOCK_1_SIZE));
                block1.ParseBuffer();
                _whole_data_crc = crc;
            }
        }

        public FlexBlock1 block1 { get; set; }

        /// <summary>The CRC of the block as last updated or read.</summary>
        public uint whole_data_crc
        {
            get { return _whole_data_crc; }
        }

        public override byte[] BinaryImage
        {
            get { return (byte[])block1.Block1Buffer.Clone(); }
        }

        public void Update_CRCs()
        {
            _whole_data_crc = crc;
        }

        /// <summary>Brings the CRC up to date and marks the block as valid.</summary>
        public void validate()
        {
            Update_CRCs();
            valid = true;
        }
    }

    /// <summary>A configuration read from a controller: the binary and the notes with their CRCs.</summary>
    public class ConfigReadFromControllerService
    {
        public byte[] ConfigurationBuffer { get; set; }

        public uint ConfigurationBufferSize { get; set; }

        public uint ConfigurationCRC { get; set; }

        public byte[] NotesBuffer { get; set; }

        public uint NotesBufferSize { get; set; }

        public uint NotesCRC { get; set; }
    }

    /// <summary>The user passwords and rights read from a controller.</summary>
    public class ReadPasswordSettingsService
    {
        private readonly MasterUserAttributes _user1 = new MasterUserAttributes();
        private readonly UserAttributes _user2 = new UserAttributes();
        private readonly UserAttributes _user3 = new UserAttributes();

        public MasterUserAttributes User1 { get { return _user1; } }

        public UserAttributes User2 { get { return _user2; } }

        public UserAttributes User3 { get { return _user3; } }
    }
}
