/*
 * Holds a controller configuration as two byte blocks, the configuration and the notes, each with
 * its CRC, and moves it between an XML project, a controller read, and a file format of its own.
 * The native XS26InteropLibrary converts between XML and the blocks, checks rules and computes
 * CRCs. The file adds optional trailing parts after the blocks: Ethernet and protocol settings, a
 * timeout, encoded user PINs with privileges, and records for extra network settings, the
 * controller name and flex data, closed by a whole-file CRC. Each constructor first fills
 * defaults, which a file or device read may then overwrite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using CALVAVO.Device;
using CALVAVO.Model.Interfaces;
using CALVAVO.Model.Property;
using CALVAVO.Networking;

using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CALVAVO.Model.Services
{
    /// <summary>
    /// One controller configuration. The two blocks are copied into private MemoryStreams when it
    /// is built and never change afterwards; the Ethernet settings, users, controller name and flex
    /// handler stay editable and only matter when the file is written.
    /// </summary>
    public class BinaryProject
    {
        #region Exceptions

        /// <summary>
        /// Thrown by ToXml when the native BinaryToXML call throws.
        /// </summary>
        public class Mod64BinaryParseException : ArgumentException
        {
            public Mod64BinaryParseException()
                : base("Access Violation Converting Result To XML")
            {
            }
        }

        public class CrcMismatchException : ArgumentException
        {
            public CrcMismatchException()
                : base("Crc does not validate")
            {
            }
        }

        /// <summary>
        /// A failed XMLToBinary conversion. The code is split into four bytes, high to low: region,
        /// instance, field, error.
        /// </summary>
        public class ParseProjectException : ArgumentException
        {
            public ParseProjectException(uint errorCode)
            {
                ErrorCode = errorCode;

                // 0x01020304 gives region 1, instance 2, field 3 and error 4, shown as
                // "XB.1.2.3.4".
                RegionID = System.Convert.ToByte(((errorCode >> 24) & 0xFF));
                InstanceID = System.Convert.ToByte(((errorCode >> 16) & 0xFF));
                FieldID = System.Convert.ToByte(((errorCode >> 8) & 0xFF));
                ErrorID = System.Convert.ToByte(((errorCode >> 0) & 0xFF));
            }

            public uint ErrorCode { get; private set; }
            public byte RegionID { get; private set; }
            public byte InstanceID { get; private set; }
            public byte FieldID { get; private set; }
            public byte ErrorID { get; private set; }

            public override string Message
            {
                get
                {
                    return "(ErrorCode: XB." + RegionID + "." + InstanceID + "." + FieldID + "." + ErrorID + ")";
                }
            }
        }

        /// <summary>
        /// A failed binary rule check. Its code packs the bytes in a different order from
        /// ParseProjectException.
        /// </summary>
        public class BinaryRuleCheckException : ArgumentException
        {
            public BinaryRuleCheckException(uint errorCode)
            {
                ErrorCode = errorCode;

                // The bytes are region, field, error and instance, high to low, but the message
                // prints region, instance, field, error. So 0x01020304 reads as region 1, field 2,
                // error 3, instance 4 and shows "RC.1.4.2.3".
                RegionID = System.Convert.ToByte(((errorCode >> 24) & 0xFF));
                FieldID = System.Convert.ToByte(((errorCode >> 16) & 0xFF));
                ErrorID = System.Convert.ToByte(((errorCode >> 8) & 0xFF));
                InstanceID = System.Convert.ToByte(((errorCode >> 0) & 0xFF));
            }

            public uint ErrorCode { get; private set; }
            public byte RegionID { get; private set; }
            public byte InstanceID { get; private set; }
            public byte FieldID { get; private set; }
            public byte ErrorID { get; private set; }

            public override string Message
            {
                get
                {
                    return "(ErrorCode: RC." + RegionID + "." + InstanceID + "." + FieldID + "." + ErrorID + ")";
                }
            }
        }
        #endregion

        /// <summary>
        /// Turns the XML bytes into a configuration block and a notes block of at most 32000 bytes
        /// each. The native call fills the sizes and the CRCs.
        /// </summary>
        public static BinaryProject CreateFromXml(XmlProject xmlProject)
        {
            var xml = xmlProject.ToByteArray();

            var binaryBuffer = new Byte[32000];
            var notesBuffer = new Byte[32000];
            UInt32 binaryBufferSize = 0, notesBufferSize = 0;
            UInt32 binaryCRC = 0, notesCRC = 0;

            int result;
            result = XS26InteropLibrary.XMLToBinary(xml, (UInt32)xml.Length, ref binaryBuffer, (UInt32)binaryBuffer.Length, ref binaryBufferSize, ref binaryCRC, ref notesBuffer, (UInt32)notesBuffer.Length, ref notesBufferSize, ref notesCRC);

            // A result of zero or below is the negated error code. A result of -0x01020304 throws
            // with code 0x01020304; a result of 0 throws with code 0.
            if (result <= 0)
            {
                throw new ParseProjectException((UInt32)(-result));
            }

            return new BinaryProject(binaryBuffer, binaryBufferSize, binaryCRC, notesBuffer, notesBufferSize, notesCRC);
        }

        /// <summary>
        /// Only a project with an empty BuildErrors list is converted; any build error throws
        /// before any XML is made.
        /// </summary>
        public static BinaryProject CreateFromProject(Project project)
        {
            if (project == null) throw new ArgumentNullException("project");
            if (project.BuildErrors.Count > 0)
            {
                throw new Exception("Cannot convert projects with build errors to binary format.");
            }

            IXMLConfigurationWriter xmlConfigurationWriter = new XMLConfigurationWriter();
            return CreateFromXml(new XmlProject(project, xmlConfigurationWriter));
        }

        /// <summary>
        /// Turns one-digit byte values into ASCII digits by adding 48, so 7 becomes '7' (0x37).
        /// Convert.ToByte throws OverflowException for any byte above 207.
        /// </summary>
        private static byte[] DigitsToAscii(byte[] source)
        {
            byte[] converted = new byte[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                converted[i] = System.Convert.ToByte(System.Convert.ToInt32(source[i]) + 48);
            }
            return converted;
        }
        /// <summary>
        /// Builds from controller blocks, then takes passwords, privileges and the name from the
        /// device configuration. The chained constructor runs first, so the fields set here already
        /// exist.
        /// </summary>
        public BinaryProject(byte[] binaryBuffer, uint binaryBufferSize, uint binaryCRC, byte[] notesBuffer, uint notesBufferSize, uint notesCRC, CALVAVO.XM.ScConfigH.SC_DeviceConfiguration_t deviceConfig)
            : this(binaryBuffer, binaryBufferSize, binaryCRC, notesBuffer, notesBufferSize, notesCRC)
        {
            // Each password is an array of digit values, one per byte, turned into the text of the
            // PIN.
            User1.Password.Value = Encoding.ASCII.GetString(DigitsToAscii(deviceConfig.Passwords[0].Password));
            User2.Password.Value = Encoding.ASCII.GetString(DigitsToAscii(deviceConfig.Passwords[1].Password));
            User3.Password.Value = Encoding.ASCII.GetString(DigitsToAscii(deviceConfig.Passwords[2].Password));

            CALVAVO.XM.ScConfigH.PrivilegeFlags userPrivileges;
            // The first privilege entry only decides whether user 1 needs its password to view the
            // configuration; users 2 and 3 take write, network and read flags from their own
            // entries.
            userPrivileges = (CALVAVO.XM.ScConfigH.PrivilegeFlags)deviceConfig.PasswordPrivilege[0];
            User1.RequirePasswordToViewConfiguration = (userPrivileges & CALVAVO.XM.ScConfigH.PrivilegeFlags.PRIVILEGE_READ) != 0;

            userPrivileges = (CALVAVO.XM.ScConfigH.PrivilegeFlags)deviceConfig.PasswordPrivilege[1];
            User2.AllowChangeConfiguration = (userPrivileges & CALVAVO.XM.ScConfigH.PrivilegeFlags.PRIVILEGE_WRITE) != 0;
            User2.AllowChangeNetworkSettings = (userPrivileges & CALVAVO.XM.ScConfigH.PrivilegeFlags.PRIVILEGE_NETWORK) != 0;
            User2.AllowViewConfiguration = (userPrivileges & CALVAVO.XM.ScConfigH.PrivilegeFlags.PRIVILEGE_READ) != 0;

            userPrivileges = (CALVAVO.XM.ScConfigH.PrivilegeFlags)deviceConfig.PasswordPrivilege[2];
            User3.AllowChangeConfiguration = (userPrivileges & CALVAVO.XM.ScConfigH.PrivilegeFlags.PRIVILEGE_WRITE) != 0;
            User3.AllowChangeNetworkSettings = (userPrivileges & CALVAVO.XM.ScConfigH.PrivilegeFlags.PRIVILEGE_NETWORK) != 0;
            User3.AllowViewConfiguration = (userPrivileges & CALVAVO.XM.ScConfigH.PrivilegeFlags.PRIVILEGE_READ) != 0;

            // Device_Name is a fixed-size array; TrimEnd strips the trailing NUL padding. The
            // controllerName setter writes both the name record and the Ethernet settings.
            controllerName = Encoding.ASCII.GetString(deviceConfig.Device_Name).TrimEnd('\0');
        }

        private readonly MemoryStream _binaryStream;
        private readonly MemoryStream _notesStream;

        private readonly UInt32 _binaryCRC;
        private readonly UInt32 _notesCRC;
        /// <summary>
        /// Set by a file that carries password bytes, or by SetPassword; nothing in this class
        /// reads it.
        /// </summary>
        private bool _hasPassword;

        private CALVAVO.Model.Property.Owner _ethernetProperties;
        private bool _isSc10;

        #region storing users from imported binary file
        /// <summary>
        /// The three users get their defaults from InitializePassword and can be overwritten by a
        /// file, a device configuration or SetPassword.
        /// </summary>
        private MasterUserAttributes _user1 = new MasterUserAttributes();
        private UserAttributes _user2 = new UserAttributes();
        private UserAttributes _user3 = new UserAttributes();
        #endregion

        /// <summary>
        /// Starts by reading the notes header from the start of notesBuffer. A buffer shorter than
        /// the header throws ArgumentOutOfRangeException; a header whose IsValid is false throws
        /// ArgumentException.
        /// </summary>
        public BinaryProject(byte[] binaryBuffer, uint binaryBufferSize, uint binaryCRC, byte[] notesBuffer, uint notesBufferSize, uint notesCRC)
        {
            var xsc = SCPCGUI.Utilities.Struct.Deserialize<CALVAVO.XM.ScConfigH.SC_PCIHeader_t>(notesBuffer);
            if (!xsc.IsValid)
            {
                throw new ArgumentException("notesBuffer");
            }

            // A MemoryStream over a caller's array shares that array, so the first
            // binaryBufferSize bytes are copied into a stream of its own; later changes to the
            // caller's buffers cannot reach this object.
            using (var binaryStream = new MemoryStream(binaryBuffer, 0, (int)binaryBufferSize))
            {
                this._binaryStream = new MemoryStream();
                binaryStream.CopyTo(this._binaryStream);
            }
            using (var notesStream = new MemoryStream(notesBuffer, 0, (int)notesBufferSize))
            {
                this._notesStream = new MemoryStream();
                notesStream.CopyTo(this._notesStream);
            }
            this._binaryCRC = binaryCRC;
            this._notesCRC = notesCRC;

            // The Ethernet properties must exist before the controllerName setter,
            // SetEthernetProperties or a file read uses them. The flex handler must exist before
            // flexBlock1 is read or set, as CreateFromService does.
            this.InitializeEthernetProperties();
            this.InitializePassword();
            this.InitializeAdditionalNWSettings();
            this.InitializeControllerName();
            this.Initialize_fbHandler();

        }

        /// <summary>
        /// Builds from the blocks a controller read delivered. With no fBlock1 the handler keeps
        /// the flex block it was built with.
        /// </summary>
        public static BinaryProject CreateFromService(ConfigReadFromControllerService service, CALVAVO.Device.FlexBlock1 fBlock1 = null)
        {
            var project = new BinaryProject(
                service.ConfigurationBuffer,
                service.ConfigurationBufferSize,
                service.ConfigurationCRC,
                service.NotesBuffer,
                service.NotesBufferSize,
                service.NotesCRC);
            if (fBlock1 != null)
            {
                project.flexBlock1 = fBlock1;
            }
            return project;
        }

        public uint ConfigurationCRC
        {
            get { return this._binaryCRC; }
        }

        public uint NotesCRC
        {
            get { return this._notesCRC; }
        }

        /// <summary>
        /// Byte count of the copied configuration block, the length the file header records.
        /// </summary>
        public long ConfigurationLength
        {
            get { return this._binaryStream.Length; }
        }

        public long NotesLength
        {
            get { return this._notesStream.Length; }
        }
        /// <summary>
        /// Layout of the configuration block's start, packed with no gaps. With the default ANSI
        /// char marshalling every char is one byte, so the header is 76 bytes: 2+2+4+12+8+32+12+4.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct SC_ConfigHeader_t
        {
            public ushort Config_Status;
            public ushort Config_StatusINV;
            public UInt32 Config_CRC;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] PC_Date;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public char[] PC_Time;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] PC_Initials;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] User_Date;
            public byte ConfigLockStatus;
            public byte Header_Pad0;
            public byte Header_Pad1;
            public byte Header_Pad2;
        };

        /// <summary>
        /// Each status word comes with its bitwise complement: 0xB59E XOR 0x4A61 is 0xFFFF, as is
        /// 0x2C3A XOR 0xD3C5.
        /// </summary>
        const ushort CONFIG_CONFIRMED = 0xB59E;
        const ushort CONFIG_CONFIRMED_INV = 0x4A61;
        const ushort CONFIG_UNCONFIRMED = 0x2C3A;
        const ushort CONFIG_UNCONFIRMED_INV = 0xD3C5;
        /// <summary>
        /// True only when the status word and its stored complement both match the confirmed pair.
        /// A configuration shorter than the header throws ArgumentOutOfRangeException from
        /// Deserialize.
        /// </summary>
        public bool IsConfirmed
        {
            get
            {
                SC_ConfigHeader_t config_header;
                config_header = Deserialize<SC_ConfigHeader_t>(this.ConfigurationToByteArray(), 0);
                return config_header.Config_Status == CONFIG_CONFIRMED && config_header.Config_StatusINV == CONFIG_CONFIRMED_INV;
            }

        }

        public bool HasPassword
        {
            get { return this._hasPassword; }
            set { this._hasPassword = value; }
        }

        public FileInfo BinaryFilePath { get; set; }

        /// <summary>
        /// Hands a copy of the configuration block and its length to the native rule check and
        /// returns its result as it is.
        /// </summary>
        public uint RunBinaryRuleCheck()
        {
            return XS26InteropLibrary.BinaryRuleCheck(2, 2, false, this._binaryStream.ToArray(), (uint)this._binaryStream.Length);
        }

        /// <summary>
        /// Guid(byte[]) and ToByteArray give back the same 16 bytes, so a file starts with exactly
        /// this array.
        /// </summary>
        private static readonly Guid _fileMarkerGuid = new Guid(new byte[]
                    {
                        20, 14, 6, 10, 20, 13, 7, 27, 19, 76, 9, 5, 19, 79, 9, 8
                    });

        /// <summary>
        /// Written through ToByteArray and compared through new Guid(bytes), so the byte order on
        /// disk matches whenever it is read back.
        /// </summary>
        private static readonly Guid _fileVersionGuid = new Guid("e5fc5008-4d16-4b1d-ab3f-1499133c1987"); // v5.0, 5.1

        /// <summary>
        /// Removes an existing file, then writes. A failed delete or a failed write shows a message
        /// box and is not thrown on, so callers cannot tell success from failure. BinaryFilePath is
        /// set before anything is written.
        /// </summary>
        public void WriteToFile(FileInfo fileInfo)
        {
            if (fileInfo.Exists)
            {
                try
                {
                    fileInfo.Delete();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Error");
                }
            }

            this.BinaryFilePath = fileInfo;

            using (var fs = fileInfo.OpenWrite())
            {
                try
                {
                    this.WriteToStream(fs);

                    MessageBox.Show(fileInfo.Name + " has been created.", "Info");
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Error");
                }
            }
        }

        /// <summary>
        /// Assembles the whole file in memory. There are 48 bytes of header, then the blocks, then
        /// the optional parts in the order TryReadFromFile expects, then a CRC over everything
        /// before it. The caller's stream gets bytes only in the flex-handler branch.
        /// </summary>
        public void WriteToStream(Stream stream)
        {
            MemoryStream msw = new MemoryStream();

            using (var writer = new BinaryWriter(msw))
            {
                // These 48 bytes are the ones whose length TryReadFromFile checks: 16+16 marker
                // bytes, two CRCs and two lengths of 4 bytes each.
                writer.Write(_fileMarkerGuid.ToByteArray(), 0, 16);
                writer.Write(_fileVersionGuid.ToByteArray(), 0, 16);

                writer.Write(this._binaryCRC);
                writer.Write(this._notesCRC);

                writer.Write((uint)this._binaryStream.Length);
                writer.Write((uint)this._notesStream.Length);

                writer.Write(this._binaryStream.ToArray(), 0, (int)this._binaryStream.Length);
                writer.Write(this._notesStream.ToArray(), 0, (int)this._notesStream.Length);

                // This part must be 20 bytes for the reader's ">= 20" test: three 4-byte
                // addresses, the enabled byte, 2 link bytes, 2 Modbus bytes and 3 EIP/PCCC bytes.
                if (this.EthernetProperties != null)
                {
                    var eps = this.EthernetProperties.EthernetSettings;
                    writer.Write(eps.IPAddress.AddressBytes, 0, Convert.ToInt32(IPv4Address.ADDRESS_SIZE_BYTES));
                    writer.Write(eps.SubnetMask.AddressBytes, 0, Convert.ToInt32(IPv4Address.ADDRESS_SIZE_BYTES));
                    writer.Write(eps.GatewayAddress.AddressBytes, 0, 4);
                    writer.Write((byte)(eps.EthernetEnabled ? 1 : 0));
                    // LinkOption gives a speed byte then a duplex byte, for example 100 and 1 for
                    // 100 Mbps full duplex.
                    writer.Write((new LinkOption(eps.LinkOption)).SerializeToByteArray(), 0, 2);

                    var ms = this.EthernetProperties.ModbusSettings;
                    writer.Write((byte)(ms.SwapCharacterBytes ? 1 : 0));
                    writer.Write((byte)ms.NumericalFormat32Bit);

                    var eipPCCCs = this.EthernetProperties.EIPPCCCSettings;
                    writer.Write((byte)(eipPCCCs.SwapCharacterBytes ? 1 : 0));
                    writer.Write((byte)eipPCCCs.NumericalFormat32Bit);
                    writer.Write((byte)eipPCCCs.StringLengthType);

                    // The reader takes the next 9 bytes as a 4-byte actuation code, an enabled
                    // byte and a 4-byte timeout in whole milliseconds.
                    writer.Write(this.EthernetProperties.ActuationCode.Value);
                    writer.Write((byte)(this.EthernetProperties.NetworkTimeout.Enabled ? 1 : 0));
                    writer.Write((int)this.EthernetProperties.NetworkTimeout.Value.TotalMilliseconds);
                }

                // Each PIN becomes 8 bytes, with fresh random bits each time. Writing the same
                // project twice gives different password bytes and a different end CRC.
                var pw1 = ConvertPassword(this._user1.Password.Value);
                var pw2 = ConvertPassword(this._user2.Password.Value);
                var pw3 = ConvertPassword(this._user3.Password.Value);

                // Three 8-byte PINs plus the 7 privilege bytes below make the 31 bytes the reader
                // looks for.
                writer.Write(pw1);
                writer.Write(pw2);
                writer.Write(pw3);

                writer.Write((byte)(this._user1.RequirePasswordToViewConfiguration ? 1 : 0));
                writer.Write((byte)(this._user2.AllowChangeConfiguration ? 1 : 0));
                writer.Write((byte)(this._user2.AllowChangeNetworkSettings ? 1 : 0));
                writer.Write((byte)(this._user2.AllowViewConfiguration ? 1 : 0));
                writer.Write((byte)(this._user3.AllowChangeConfiguration ? 1 : 0));
                writer.Write((byte)(this._user3.AllowChangeNetworkSettings ? 1 : 0));
                writer.Write((byte)(this._user3.AllowViewConfiguration ? 1 : 0));

                if (this.EthernetProperties != null)
                {
                    var eps = this.EthernetProperties.EthernetSettings;
                    writer.Write((byte)(eps.QuickSetIPFlag ? 1 : 0));
                }

                // XCC-16 additional network settings written in the .xcc file
                if (_fbHandler != null)
                {
                    // Each XCC record is written as a fixed-size header of type, size and CRC,
                    // followed by its payload. The settings are first taken from the current
                    // Ethernet properties so the payload matches them.
                    _additionalNWSettings.get_settings(this.EthernetProperties);
                    XCC_records temp = new XCC_records(RecordType_t.XCC_ADDED_NETWORK_SETTINGS, _additionalNWSettings.size, _additionalNWSettings.crc);
                    writer.Write(temp.BinaryImage);
                    writer.Write(_additionalNWSettings.BinaryImage);

                    // The name record is refreshed from the Ethernet settings, so a name set there
                    // rather than through controllerName is written too.
                    _controllerName.Value = this.EthernetProperties.EthernetSettings.ControllerName;
                    temp = new XCC_records(RecordType_t.XCC_CONTROLLER_NAME, _controllerName.size, _controllerName.crc);
                    writer.Write(temp.BinaryImage);
                    writer.Write(_controllerName.BinaryImage);

                    // Only informs the user; the default network password is written either way.
                    if (!this.flexBlock1.IsNetworkPasswordSettingsSecured())
                    {
                        if (this.EthernetProperties.EthernetSettings.CveEnabled || this.EthernetProperties.EthernetSettings.LveEnabled)
                        {
                            MessageBox.Show("The Default Network Password will be written to this xcc file.", "Info");
                        }
                    }

                    _fbHandler.block1 = this.flexBlock1;
                    // The flex CRCs are brought up to date before the header copies size and
                    // whole_data_crc from the handler.
                    _fbHandler.Update_CRCs();
                    temp = new XCC_records(RecordType_t.XCC_FLEXBLOCK_1, _fbHandler.size, _fbHandler.whole_data_crc);
                    writer.Write(temp.BinaryImage);
                    writer.Write(_fbHandler.BinaryImage);

                    // The end record is written with its CRC field still to be filled. Its last 4
                    // bytes are then left out below and replaced by the CRC of all earlier bytes,
                    // the same bytes the reader checks against at XCC_END_CRC.
                    temp = new XCC_records(RecordType_t.XCC_END_CRC);
                    writer.Write(temp.BinaryImage);

                    // everything but the trailing crc field
                    BinaryReader msr = new BinaryReader(msw);
                    // The writer and this reader share msw, so the seek moves both; nothing is
                    // written after it.
                    msr.BaseStream.Seek(0, SeekOrigin.Begin);
                    byte[] buff = msr.ReadBytes((int)(msr.BaseStream.Length - 4));
                    UInt32 calc_crc = CrcOp.Whole_crc(buff);

                    // create the end_of_file crc
                    BinaryWriter writer2 = new BinaryWriter(stream);
                    // Only now does the caller's stream receive anything: the whole file except
                    // the end CRC, then the CRC computed over exactly those bytes.
                    writer2.Write(buff);
                    writer2.Write(calc_crc);
                }
            }
        }

        /// <summary>
        /// Returns false for a file too short, with a wrong marker, or with lengths that run past
        /// its end. A notes block with a bad header, or an unknown link speed, throws instead.
        /// Optional parts that are missing keep their defaults.
        /// </summary>
        public static bool TryReadFromFile(FileInfo fileInfo, out BinaryProject binaryProject)
        {
            binaryProject = null;

            var fileLength = fileInfo.Length;
            if (fileLength < 48) return false;

            using (var fs = fileInfo.OpenRead())
            using (var br = new BinaryReader(fs))
            {
                var marker = br.ReadBytes(16);
                if (new Guid(marker) != _fileMarkerGuid) return false;

                var markerVersion = br.ReadBytes(16);
                if (new Guid(markerVersion) != _fileVersionGuid) return false;

                var binaryCRC = br.ReadUInt32();
                var notesCRC = br.ReadUInt32();

                var binaryLength = br.ReadUInt32();
                var notesLength = br.ReadUInt32();
                // int plus uint widens to long here, so large stored lengths cannot wrap. Lengths
                // of 0xFFFFFFFF each give a sum far above any real file length and return false.
                if (fileLength < 48 + binaryLength + notesLength) return false;

                var binaryBuffer = br.ReadBytes((int)binaryLength);
                var notesBuffer = br.ReadBytes((int)notesLength);

                // The constructor copies only binaryLength and notesLength bytes.
                binaryProject = new BinaryProject(binaryBuffer, binaryLength, binaryCRC, notesBuffer, notesLength, notesCRC);
                binaryProject.BinaryFilePath = fileInfo;

                // next few bytes are optional
                binaryProject.EthernetProperties.EthernetSettings.CveEnabled = binaryProject.EthernetProperties.EthernetSettings.LveEnabled = false;
                // The CVE, LVE and quick-set-IP flags are cleared before the optional bytes, so a
                // file that lacks them never keeps the default values.
                binaryProject.EthernetProperties.EthernetSettings.QuickSetIPFlag = false;

                // The 20-byte Ethernet part written by WriteToStream. With fewer bytes left the
                // file counts as read with default Ethernet settings.
                if ((br.BaseStream.Length - br.BaseStream.Position) >= 20)
                {
                    var ethernetSettings = binaryProject._ethernetProperties;

                    ethernetSettings.EthernetSettings.IPAddress = new IPv4Address(br.ReadBytes(4));
                    ethernetSettings.EthernetSettings.SubnetMask = new IPv4Address(br.ReadBytes(4));
                    ethernetSettings.EthernetSettings.GatewayAddress = new IPv4Address(br.ReadBytes(4));
                    ethernetSettings.EthernetSettings.EthernetEnabled = br.ReadByte() == 1;
                    ethernetSettings.EthernetSettings.LinkOption = (new LinkOption((ushort)br.ReadByte(), (ushort)br.ReadByte())).LinkOptionType;
                    ethernetSettings.ModbusSettings.SwapCharacterBytes = br.ReadByte() == 1;
                    // Only a 0 byte gives LongIntegerToRegisterFirst; any other value gives
                    // RegisterToLongIntegerFirst. StringLengthType below uses the same rule.
                    ethernetSettings.ModbusSettings.NumericalFormat32Bit = br.ReadByte() == 0 ? NumericalFormat32Bit.LongIntegerToRegisterFirst : NumericalFormat32Bit.RegisterToLongIntegerFirst;
                    ethernetSettings.EIPPCCCSettings.SwapCharacterBytes = br.ReadByte() == 1;
                    ethernetSettings.EIPPCCCSettings.NumericalFormat32Bit = br.ReadByte() == 0 ? NumericalFormat32Bit.LongIntegerToRegisterFirst : NumericalFormat32Bit.RegisterToLongIntegerFirst;
                    ethernetSettings.EIPPCCCSettings.StringLengthType = br.ReadByte() == 0 ? StringLengthType.NullTerminated : StringLengthType.DisplayLength;
                }
                else
                {
                    return true;
                }

                // even optional-er! is this an sc10 project?
                if ((br.BaseStream.Length - br.BaseStream.Position) >= 9)
                {
                    // The 9 bytes are the actuation code, the timeout-enabled byte and the timeout
                    // milliseconds.
                    var ethernetSettings = binaryProject._ethernetProperties;

                    // Only the low 16 bits of the stored Int32 are kept, so 0x00012345 becomes
                    // 0x2345.
                    ethernetSettings.ActuationCode.Value = (UInt16)(br.ReadInt32() & 0xFFFF);
                    ethernetSettings.NetworkTimeout.Enabled = br.ReadByte() != 0;
                    ethernetSettings.NetworkTimeout.Value = TimeSpan.FromMilliseconds(br.ReadInt32());

                    var remaining = br.BaseStream.Length - br.BaseStream.Position;
                    // The number of bytes left decides the password layout. Exactly 19 is 3 plain
                    // 4-byte ASCII PINs plus 7 flag bytes. 31 or more is 3 encoded 8-byte PINs
                    // plus 7 flags, followed by the rest.
                    if (remaining >= 19) // were passwords included?
                    {
                        binaryProject.HasPassword = true;

                        // Exactly 19 bytes marks the older layout, and the project is flagged
                        // IsSc10.
                        if (remaining == 19)
                        {
                            binaryProject.IsSc10 = true;
                            binaryProject.User1.Password.Value = Encoding.ASCII.GetString(br.ReadBytes(4));
                            binaryProject.User2.Password.Value = Encoding.ASCII.GetString(br.ReadBytes(4));
                            binaryProject.User3.Password.Value = Encoding.ASCII.GetString(br.ReadBytes(4));
                        }
                        else if (remaining >= 31)
                        {
                            // ConvertToPasswordFromBytes undoes ConvertPassword, returning a
                            // four-digit PIN text.
                            binaryProject.User1.Password.Value = ConvertToPasswordFromBytes(br.ReadBytes(8));
                            binaryProject.User2.Password.Value = ConvertToPasswordFromBytes(br.ReadBytes(8));
                            binaryProject.User3.Password.Value = ConvertToPasswordFromBytes(br.ReadBytes(8));
                        }
                        // The seven privilege bytes are in the same order WriteToStream writes
                        // them; any nonzero byte means true.
                        binaryProject.User1.RequirePasswordToViewConfiguration = br.ReadByte() != 0;
                        binaryProject.User2.AllowChangeConfiguration = br.ReadByte() != 0;
                        binaryProject.User2.AllowChangeNetworkSettings = br.ReadByte() != 0;
                        binaryProject.User2.AllowViewConfiguration = br.ReadByte() != 0;
                        binaryProject.User3.AllowChangeConfiguration = br.ReadByte() != 0;
                        binaryProject.User3.AllowChangeNetworkSettings = br.ReadByte() != 0;
                        binaryProject.User3.AllowViewConfiguration = br.ReadByte() != 0;

                        remaining = br.BaseStream.Length - br.BaseStream.Position;
                        if (remaining > 0)
                        {
                            var ethernetSettings2 = binaryProject._ethernetProperties;

                            var quickSetIPFlag = br.ReadByte();
                            ethernetSettings2.EthernetSettings.QuickSetIPFlag = (quickSetIPFlag == 1);

                            // XCC-16 records
                            binaryProject._valid_flex_data = false;
                            // _valid_flex_data stays false unless an end record's CRC matches the
                            // file. A record whose CRC check fails shows a message box and leaves
                            // the defaults in place.
                            while ((br.BaseStream.Length - br.BaseStream.Position) >= XCC_records.RECORD_SIZE)
                            {
                                XCC_records temp_record = new XCC_records(br.ReadBytes(XCC_records.RECORD_SIZE));
                                if (temp_record.Type == RecordType_t.XCC_ADDED_NETWORK_SETTINGS)
                                {
                                    // The payload length comes from the record header, and the
                                    // payload's own CRC decides valid.
                                    binaryProject._additionalNWSettings = new AdditionalNWSettings(br.ReadBytes(temp_record.Size), temp_record.CRC);
                                    if (binaryProject._additionalNWSettings.valid)
                                    {
                                        // apply_settings returns the Ethernet properties to use,
                                        // and they replace the current ones.
                                        binaryProject.EthernetProperties = binaryProject._additionalNWSettings.apply_settings(binaryProject.EthernetProperties);
                                    }
                                    else
                                    {
                                        MessageBox.Show("CRC failed on network settings.");
                                    }
                                }
                                else if (temp_record.Type == RecordType_t.XCC_CONTROLLER_NAME)
                                {
                                    binaryProject._controllerName = new ControllerName(br.ReadBytes(temp_record.Size), temp_record.CRC);
                                    if (binaryProject._controllerName.valid)
                                    {
                                        binaryProject.EthernetProperties.EthernetSettings.ControllerName = binaryProject._controllerName.Value;
                                    }
                                    else
                                    {
                                        MessageBox.Show("CRC failed on controller name.");
                                    }
                                }
                                else if (temp_record.Type == RecordType_t.XCC_FLEXBLOCK_1)
                                {
                                    FlexBlockHandler temp_fbHandle = new FlexBlockHandler(br.ReadBytes(temp_record.Size), temp_record.CRC);
                                    if (temp_fbHandle.valid)
                                    {
                                        binaryProject._fbHandler = temp_fbHandle;
                                        binaryProject.flexBlock1 = temp_fbHandle.block1;
                                    }
                                    else
                                    {
                                        MessageBox.Show("CRC failed on Flex data.");
                                    }
                                }
                                else if (temp_record.Type == RecordType_t.XCC_END_CRC)
                                {
                                    // The CRC covers the whole file except its last 4 bytes, as
                                    // WriteToStream computed it. Reading leaves the position 4
                                    // bytes before the end.
                                    br.BaseStream.Seek(0, SeekOrigin.Begin);
                                    byte[] buff = br.ReadBytes((int)br.BaseStream.Length - 4);
                                    UInt32 whole_data_crc = CrcOp.Whole_crc(buff);
                                    binaryProject._valid_flex_data = (whole_data_crc == temp_record.CRC);
                                }
                            }
                        }
                    }
                }
            }

            // binaryProject was set by the constructor above, so any file that gets this far
            // returns true.
            return binaryProject != null;
        }

        /// <summary>
        /// Reads a factory-default project from an embedded resource in the same file format. It
        /// stops after the timeout bytes, so users keep their default PINs. Unlike TryReadFromFile
        /// it does not check lengths or reset the CVE, LVE and quick-set-IP flags.
        /// </summary>
        public static bool ReadFactoryDefault(out BinaryProject binaryProject, string filename)
        {
            binaryProject = null;

            // find the factory default file name in the resources
            string[] resNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            // The first resource whose lowercased name contains filename is taken. filename itself
            // is not lowered, so it has to be given in lowercase to match.
            string defDataString = "";
            foreach (string str in resNames)
            {
                if (str.ToLower().Contains(filename))
                {
                    defDataString = str;
                    break;
                }
            }

            // read the project from that resource
            using (var br = new BinaryReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(defDataString)))
            {
                var marker = br.ReadBytes(16);
                if (new Guid(marker) != _fileMarkerGuid) return false;

                var markerVersion = br.ReadBytes(16);
                if (new Guid(markerVersion) != _fileVersionGuid) return false;

                var binaryCRC = br.ReadUInt32();
                var notesCRC = br.ReadUInt32();

                var binaryLength = br.ReadUInt32();
                var notesLength = br.ReadUInt32();

                var binaryBuffer = br.ReadBytes((int)binaryLength);
                var notesBuffer = br.ReadBytes((int)notesLength);

                binaryProject = new BinaryProject(binaryBuffer, binaryLength, binaryCRC, notesBuffer, notesLength, notesCRC);

                // next few bytes are optional
                if ((br.BaseStream.Length - br.BaseStream.Position) >= 20)
                {
                    // Same 20-byte Ethernet part and same value rules as in TryReadFromFile.
                    var ethernetSettings = binaryProject._ethernetProperties;

                    ethernetSettings.EthernetSettings.IPAddress = new IPv4Address(br.ReadBytes(4));
                    ethernetSettings.EthernetSettings.SubnetMask = new IPv4Address(br.ReadBytes(4));
                    ethernetSettings.EthernetSettings.GatewayAddress = new IPv4Address(br.ReadBytes(4));
                    ethernetSettings.EthernetSettings.EthernetEnabled = br.ReadByte() == 1;
                    ethernetSettings.EthernetSettings.LinkOption = (new LinkOption((ushort)br.ReadByte(), (ushort)br.ReadByte())).LinkOptionType;
                    ethernetSettings.ModbusSettings.SwapCharacterBytes = br.ReadByte() == 1;
                    ethernetSettings.ModbusSettings.NumericalFormat32Bit = br.ReadByte() == 0 ? NumericalFormat32Bit.LongIntegerToRegisterFirst : NumericalFormat32Bit.RegisterToLongIntegerFirst;
                    ethernetSettings.EIPPCCCSettings.SwapCharacterBytes = br.ReadByte() == 1;
                    ethernetSettings.EIPPCCCSettings.NumericalFormat32Bit = br.ReadByte() == 0 ? NumericalFormat32Bit.LongIntegerToRegisterFirst : NumericalFormat32Bit.RegisterToLongIntegerFirst;
                    ethernetSettings.EIPPCCCSettings.StringLengthType = br.ReadByte() == 0 ? StringLengthType.NullTerminated : StringLengthType.DisplayLength;
                }
                else
                {
                    return true;
                }

                // even optional-er! is this an sc10 project?
                if ((br.BaseStream.Length - br.BaseStream.Position) >= 9)
                {
                    var ethernetSettings = binaryProject._ethernetProperties;

                    ethernetSettings.ActuationCode.Value = (UInt16)(br.ReadInt32() & 0xFFFF);
                    ethernetSettings.NetworkTimeout.Enabled = br.ReadByte() != 0;
                    ethernetSettings.NetworkTimeout.Value = TimeSpan.FromMilliseconds(br.ReadInt32());
                }
            }

            return binaryProject != null;
        }

        /// <summary>
        /// ToArray returns the whole stream whatever its Position is; the position is left at 0
        /// afterwards.
        /// </summary>
        public byte[] ConfigurationToByteArray()
        {
            this._binaryStream.Position = 0;
            var byteArray = this._binaryStream.ToArray();
            this._binaryStream.Position = 0;
            return byteArray;
        }

        public byte[] NotesToByteArray()
        {
            this._notesStream.Position = 0;
            var byteArray = this._notesStream.ToArray();
            this._notesStream.Position = 0;
            return byteArray;
        }

        /// <summary>
        /// Recomputes the configuration CRC natively and compares it with the stored one. Any
        /// exception, native or not, counts as a mismatch.
        /// </summary>
        public bool ValidateCRC()
        {
            try
            {
                byte[] binary = this.ConfigurationToByteArray();
                return XS26InteropLibrary.CalculateCRC(binary, (uint)binary.Length) == this.ConfigurationCRC;
            }
            catch (Exception)
            {

                return false;
            }

        }


        /// <summary>
        /// Converts the blocks back to XML through a buffer of 1,000,000 bytes. The native result
        /// is its length, and zero or below throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]  // handles the c++ memory issue due to any abnormality in the produced binary to xml parsing (Access Violation Error)
        public XmlProject ToXml()
        {
            var xmlBuffer = new Byte[1000000];
            var xmlBufferSize = (UInt32)xmlBuffer.Length;
            var binary = this._binaryStream.ToArray();
            var binaryLen = (UInt32)this._binaryStream.Length;
            var notes = this._notesStream.ToArray();
            var notesLen = (UInt32)this._notesStream.Length;

            var xmlLength = 0;
            try
            {
                xmlLength = XS26InteropLibrary.BinaryToXML(binary, binaryLen, notes, notesLen, ref xmlBuffer, xmlBufferSize);
            }
            catch (Exception)
            {
                throw new Mod64BinaryParseException(); // custom exception, thrown when an Access Violation Error occurs
            }

            if (xmlLength <= 0)
            {
                throw new Exception("XMLToBinary returned value = " + xmlLength);
            }

            // The buffer is cut to the returned length, and its bytes are read as Latin-1 and
            // re-encoded as UTF-8. A 0xE9 byte ('é') becomes the two bytes C3 A9, so the UTF-8
            // form can be longer than xmlLength.
            Array.Resize(ref xmlBuffer, xmlLength);
            xmlBuffer = Encoding.Convert(Encoding.GetEncoding("iso-8859-1"), Encoding.UTF8, xmlBuffer);

            using (var xmlStream = new MemoryStream(xmlBuffer, 0, xmlBuffer.Length))
            {
                return new XmlProject(xmlStream);
            }
        }

        /// <summary>
        /// WriteToStream writes the Ethernet part only when this is not null, so a null here also
        /// drops the timeout, and later the password bytes no longer sit where TryReadFromFile
        /// looks for them.
        /// </summary>
        public CALVAVO.Model.Property.Owner EthernetProperties
        {
            get { return this._ethernetProperties; }
            set { this._ethernetProperties = value; }
        }

        private void InitializeEthernetProperties()
        {
            this._ethernetProperties = Project.DefaultEthernetProperties;
        }

        /// <summary>
        /// Copies the given settings into the existing Ethernet properties object field by field
        /// instead of replacing it, so anything holding that object sees the new values.
        /// </summary>
        private void SetEthernetProperties(EthernetSettings ethernetSettings, ModbusSettings modbusSettings, EIPPCCCSettings eIPPCCCSettings)
        {
            _ethernetProperties.EthernetSettings.IPAddress = ethernetSettings.IPAddress;
            _ethernetProperties.EthernetSettings.SubnetMask = ethernetSettings.SubnetMask;
            _ethernetProperties.EthernetSettings.GatewayAddress = ethernetSettings.GatewayAddress;
            _ethernetProperties.EthernetSettings.EthernetEnabled = ethernetSettings.EthernetEnabled;
            _ethernetProperties.EthernetSettings.LinkOption = ethernetSettings.LinkOption;
            _ethernetProperties.EthernetSettings.QuickSetIPFlag = ethernetSettings.QuickSetIPFlag;
            _ethernetProperties.ModbusSettings.SwapCharacterBytes = modbusSettings.SwapCharacterBytes;
            _ethernetProperties.ModbusSettings.NumericalFormat32Bit = modbusSettings.NumericalFormat32Bit;
            _ethernetProperties.EIPPCCCSettings.SwapCharacterBytes = eIPPCCCSettings.SwapCharacterBytes;
            _ethernetProperties.EIPPCCCSettings.NumericalFormat32Bit = eIPPCCCSettings.NumericalFormat32Bit;
            _ethernetProperties.EIPPCCCSettings.StringLengthType = eIPPCCCSettings.StringLengthType;
            _ethernetProperties.EthernetSettings.CveEnabled = ethernetSettings.CveEnabled;
            _ethernetProperties.EthernetSettings.LveEnabled = ethernetSettings.LveEnabled;
            _ethernetProperties.EthernetSettings.ControllerName = controllerName;
        }

        public bool IsSc10
        {
            get { return this._isSc10; }
            set { this._isSc10 = value; }
        }

        /// <summary>
        /// The same user objects are returned each time; callers change them in place, and
        /// WriteToStream writes whatever they hold.
        /// </summary>
        public MasterUserAttributes User1
        {
            get
            {
                return this._user1;
            }
        }

        public UserAttributes User2
        {
            get
            {
                return this._user2;
            }
        }

        public UserAttributes User3
        {
            get
            {
                return this._user3;
            }
        }

        /// <summary>
        /// Takes every password and privilege from a password read; a null argument leaves users
        /// and HasPassword as they are.
        /// </summary>
        public void SetPassword(ReadPasswordSettingsService passwords)
        {
            if (passwords != null)
            {
                this._user1.Password.Value = passwords.User1.Password.Value;
                this._user1.RequirePasswordToViewConfiguration = passwords.User1.RequirePasswordToViewConfiguration;

                this._user2.Password.Value = passwords.User2.Password.Value;
                this._user2.AllowChangeConfiguration = passwords.User2.AllowChangeConfiguration;
                this._user2.AllowChangeNetworkSettings = passwords.User2.AllowChangeNetworkSettings;
                this._user2.AllowViewConfiguration = passwords.User2.AllowViewConfiguration;

                this._user3.Password.Value = passwords.User3.Password.Value;
                this._user3.AllowChangeConfiguration = passwords.User3.AllowChangeConfiguration;
                this._user3.AllowChangeNetworkSettings = passwords.User3.AllowChangeNetworkSettings;
                this._user3.AllowViewConfiguration = passwords.User3.AllowViewConfiguration;

                HasPassword = true;
            }
        }

        /// <summary>
        /// Fixed default PINs, with every privilege granted to users 2 and 3. User 1's view
        /// requirement keeps the value MasterUserAttributes starts with.
        /// </summary>
        private void InitializePassword()
        {
            //Default Passwords
            this._user1.Password.Value = "1901";

            this._user2.Password.Value = "1902";
            this._user2.AllowChangeConfiguration = true;
            this._user2.AllowChangeNetworkSettings = true;
            this._user2.AllowViewConfiguration = true;

            this._user3.Password.Value = "1903";
            this._user3.AllowChangeConfiguration = true;
            this._user3.AllowChangeNetworkSettings = true;
            this._user3.AllowViewConfiguration = true;
        }

        /// <summary>
        /// Like Struct.Deserialize, but reads from startIndex. It throws
        /// ArgumentOutOfRangeException when fewer than the structure's marshalled size in bytes
        /// remain after startIndex.
        /// </summary>
        private static T Deserialize<T>(byte[] bytes, int startIndex) where T : struct
        {
            var structure = new T();
            var requiredBufferSize = Marshal.SizeOf(structure);

            if (requiredBufferSize > bytes.Length - startIndex)
            {
                throw new ArgumentOutOfRangeException("bytes", bytes, "SCPCGUI.LocalizedStrings.Utilities_Struct_InsufficientStructData");
            }

            IntPtr ptr = Marshal.AllocHGlobal(requiredBufferSize);
            Marshal.Copy(bytes, startIndex, ptr, requiredBufferSize);
            structure = (T)Marshal.PtrToStructure(ptr, structure.GetType());
            Marshal.FreeHGlobal(ptr);

            return structure;
        }

        // XCC-16 FLEX network changes
        public FlexBlockHandler flexBlockHandler
        {
            // Setting this to null makes flexBlock1 throw NullReferenceException and makes
            // WriteToStream skip its XCC part.
            get { return _fbHandler; }
            set { _fbHandler = value; }
        }
        /// <summary>
        /// Stored inside the handler, so it needs a handler; the constructor always makes one.
        /// </summary>
        public FlexBlock1 flexBlock1
        {
            get { return _fbHandler.block1; }
            set { _fbHandler.block1 = value; }
        }

        private void Initialize_fbHandler()
        {
            _fbHandler = new FlexBlockHandler();
            _fbHandler.validate();
        }
        private FlexBlockHandler _fbHandler;

        private bool _valid_flex_data;

        // XCC-16 additional network settings and controller name
        public AdditionalNWSettings additionalNWSettings
        {
            get { return _additionalNWSettings; }
            set { _additionalNWSettings = value; }
        }

        private void InitializeAdditionalNWSettings()
        {
            _additionalNWSettings = new AdditionalNWSettings();
        }

        private AdditionalNWSettings _additionalNWSettings;

        /// <summary>
        /// Reads from the Ethernet settings; the setter updates both the controller-name record and
        /// those settings so that the two agree.
        /// </summary>
        public string controllerName
        {
            get { return _ethernetProperties.EthernetSettings.ControllerName; }
            set { _controllerName.Value = value; _ethernetProperties.EthernetSettings.ControllerName = value; }
        }

        private void InitializeControllerName()
        {
            _controllerName = new ControllerName();
        }

        private ControllerName _controllerName;

        // user password conversion
        private const UInt64 R1 = 31662479;
        /// <summary>
        /// Together with R1, used by ConvertPassword and ConvertToPasswordFromBytes; the two must
        /// use the same values or stored PINs no longer read back.
        /// </summary>
        private const UInt32 _factor = 237;

        /// <summary>
        /// Encodes a PIN as 8 bytes. The PIN is shifted left by 4, random bits are added where the
        /// PIN has none, the sum is multiplied by _factor and XORed with R1. Text that is not a
        /// number throws from Convert.ToUInt64.
        /// </summary>
        private static Byte[] ConvertPassword(string password)
        {
            UInt64 temp = System.Convert.ToUInt64(password);
            var randBytes = new byte[4];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(randBytes);
            }
            // The random number is cut to 31 bits, and a copy of it is added 16 bits higher before
            // the mask keeps only bits 0 to 3 and 18 to 23.
            UInt64 randT = (UInt64)(BitConverter.ToUInt32(randBytes, 0) & 0x7FFFFFFF);
            randT = (randT << 16) + randT;
            randT = randT & 0xFC000F; // random bits below and above the PIN's bits 4 to 17
            // Multiplication binds before XOR, so this is (_factor * sum) ^ R1. For PIN 1234 with
            // no random bits the sum is 1234 << 4 = 19744, which gives (237 * 19744) ^ R1.
            return BitConverter.GetBytes(_factor * ((temp << 4) + randT) ^ R1);
        }
        /// <summary>
        /// Reverses ConvertPassword. XOR with R1 restores the product, division by _factor is
        /// exact, "&gt;&gt; 4" drops the low random bits and the 0x3fff mask drops the high ones.
        /// With the example above, 19744 &gt;&gt; 4 is 1234.
        /// </summary>
        private static string ConvertToPasswordFromBytes(Byte[] convertedPasswordBytes)
        {
            UInt64 convertedPasswordULong = BitConverter.ToUInt64(convertedPasswordBytes, 0);
            // Only PINs up to 16383 (0x3fff) come back whole. "D4" pads smaller values to four
            // digits, so 42 reads back as "0042".
            return (((UInt64)(convertedPasswordULong ^ R1) / _factor) >> 4 & (UInt64)0x3fff).ToString("D4");
        }
    }
}
