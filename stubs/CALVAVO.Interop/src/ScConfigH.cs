// Stand-in for the native CALVAVO.Interop.dll (the controller's own XML-to-binary converter and
// rule checker), which cannot be had. See README.md, "Stand-ins".
// These are the types of the library's device header (ScConfigH) that the program's code uses,
// with the layout the stand-in converter writes.
using System;
using System.Runtime.InteropServices;

namespace CALVAVO.XM
{
    /// <summary>
    /// Device header types shared by the converter library and the program.
    /// </summary>
    public static class ScConfigH
    {
        #region Rule check

        /// <summary>
        /// Results of XS26InteropLibrary.BinaryRuleCheck. Any result other than SC_RULEOK is a packed
        /// code: region, field, error and instance from the high byte down (see
        /// BinaryProject.BinaryRuleCheckException).
        /// </summary>
        public enum RULE_RETCODES_t : uint
        {
            SC_RULEOK = 0
        }

        /// <summary>
        /// How BinaryRuleCheck reports: SC_DEBUG returns the packed code of the first rule that
        /// fails. BinaryProject passes 2 for it.
        /// </summary>
        public enum SC_ReturnToRule_t : uint
        {
            SC_DEBUG = 2
        }

        /// <summary>
        /// The level BinaryRuleCheck checks at: DESIGN_FILE checks a configuration binary as the
        /// converter writes it to a file (header, sizes, CRC). BinaryProject passes 2 for it.
        /// </summary>
        public enum SC_RuleCheckLevel_t : uint
        {
            DESIGN_FILE = 2
        }

        #endregion

        #region Device configuration

        /// <summary>
        /// Rights of a user password in SC_DeviceConfiguration_t.PasswordPrivilege.
        /// </summary>
        [Flags]
        public enum PrivilegeFlags : byte
        {
            PRIVILEGE_READ = 0x01,
            PRIVILEGE_WRITE = 0x02,
            PRIVILEGE_NETWORK = 0x04
        }

        /// <summary>
        /// One user password: four digits, each byte holding one digit's value (0 to 9).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SC_Password_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Password;
        }

        /// <summary>
        /// The device settings the controller keeps beside its configuration: the passwords of
        /// users 1 to 3, their rights and the device (controller) name, ASCII padded with zeros.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SC_DeviceConfiguration_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public SC_Password_t[] Passwords;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] PasswordPrivilege;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Device_Name;
        }

        /// <summary>
        /// The network configuration an XM card carries, 32 bytes: addresses, Ethernet on, link
        /// speed (0 auto, 10, 100) and duplex (1 full), the Modbus and EtherNet/IP formats, the
        /// actuation code, the network timeout, QuickSet IP, CVE and LVE (bytes are 0 or 1).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SC_Network_Configuration_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] IP_Address;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Subnet_Mask;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Gateway_Address;

            public byte Ethernet_Enabled;
            public byte Link_Speed;
            public byte Link_Duplex;
            public byte Modbus_Swap_Bytes;
            public byte Modbus_Format_32Bit;
            public byte EIP_Swap_Bytes;
            public byte EIP_Format_32Bit;
            public byte EIP_String_Length;
            public Int32 Actuation_Code;
            public byte Network_Timeout_Enabled;
            public Int32 Network_Timeout_ms;
            public byte QuickSet_IP;
            public byte CVE_Enabled;
            public byte LVE_Enabled;
        }

        #endregion

        #region Notes header

        /// <summary>Signature of a notes header: the bytes 'X', 'S', 'C', 'N' in memory order.</summary>
        internal const UInt32 PCI_SIGNATURE = 0x4E435358;

        /// <summary>Size of SC_PCIHeader_t in bytes.</summary>
        internal const UInt32 PCI_HEADER_SIZE = 24;

        /// <summary>
        /// Header at the start of the notes buffer (the PC information that travels with a
        /// configuration). It names the configuration it belongs to by that configuration's size and
        /// the Config_CRC of its header, and guards itself with a CRC over its first five fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SC_PCIHeader_t
        {
            public UInt32 Signature;    // offset 0: PCI_SIGNATURE
            public UInt32 HeaderSize;   // offset 4: size of this header, 24
            public UInt32 NotesSize;    // offset 8: bytes of notes, this header included
            public UInt32 Config_Size;  // offset 12: bytes of the configuration binary
            public UInt32 Config_CRC;   // offset 16: Config_CRC of the configuration header
            public UInt32 Header_CRC;   // offset 20: CRC-32 over offsets 0 to 19

            /// <summary>
            /// True when the header is one the converter writes: the signature and size are right,
            /// the notes hold at least the header, and Header_CRC matches the other fields.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    return Signature == PCI_SIGNATURE
                        && HeaderSize == PCI_HEADER_SIZE
                        && NotesSize >= HeaderSize
                        && Header_CRC == ComputeHeaderCRC();
                }
            }

            /// <summary>
            /// CRC-32 over the fields before Header_CRC, in their memory order (little-endian).
            /// </summary>
            internal UInt32 ComputeHeaderCRC()
            {
                var bytes = new byte[20];
                BitConverter.GetBytes(Signature).CopyTo(bytes, 0);
                BitConverter.GetBytes(HeaderSize).CopyTo(bytes, 4);
                BitConverter.GetBytes(NotesSize).CopyTo(bytes, 8);
                BitConverter.GetBytes(Config_Size).CopyTo(bytes, 12);
                BitConverter.GetBytes(Config_CRC).CopyTo(bytes, 16);
                return Crc32.Compute(bytes, 0, bytes.Length);
            }

            /// <summary>
            /// The header as it stands in memory, HeaderSize bytes.
            /// </summary>
            internal byte[] ToByteArray()
            {
                var bytes = new byte[PCI_HEADER_SIZE];
                BitConverter.GetBytes(Signature).CopyTo(bytes, 0);
                BitConverter.GetBytes(HeaderSize).CopyTo(bytes, 4);
                BitConverter.GetBytes(NotesSize).CopyTo(bytes, 8);
                BitConverter.GetBytes(Config_Size).CopyTo(bytes, 12);
                BitConverter.GetBytes(Config_CRC).CopyTo(bytes, 16);
                BitConverter.GetBytes(Header_CRC).CopyTo(bytes, 20);
                return bytes;
            }

            /// <summary>
            /// Reads a header from the start of bytes, the way marshalling does; null when fewer than
            /// PCI_HEADER_SIZE bytes are given.
            /// </summary>
            internal static SC_PCIHeader_t? FromByteArray(byte[] bytes, UInt32 size)
            {
                if (bytes == null || size < PCI_HEADER_SIZE || bytes.Length < PCI_HEADER_SIZE)
                {
                    return null;
                }

                return new SC_PCIHeader_t
                {
                    Signature = BitConverter.ToUInt32(bytes, 0),
                    HeaderSize = BitConverter.ToUInt32(bytes, 4),
                    NotesSize = BitConverter.ToUInt32(bytes, 8),
                    Config_Size = BitConverter.ToUInt32(bytes, 12),
                    Config_CRC = BitConverter.ToUInt32(bytes, 16),
                    Header_CRC = BitConverter.ToUInt32(bytes, 20)
                };
            }
        }

        #endregion
    }
}
