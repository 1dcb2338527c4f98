/*
 * Converts a project between its XML form and the binary configuration used by the sensor, through
 * native XS26InteropLibrary calls, and stores and loads that binary as a file. A BinaryProject
 * holds two in-memory streams, the configuration bytes and the notes bytes, together with a CRC
 * for each. These come from compiling a Model.Project (XML, then XMLToBinary, then a rule check),
 * from raw buffers such as a controller read, or from a file read by TryReadFromFile.
 * WriteToStream and TryReadFromFile share one layout: a 48-byte header of marker GUID, version
 * GUID, two CRCs and two lengths, followed by the configuration and notes bytes. ToXml converts
 * the other way and hands the result to XmlProject.
 */
using Mindscape.Raygun4Net;
using SCPCGUI.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CALVAVO.Model;
using CALVAVO.Model.Services;
using CALVAVO.XM;
using System.Runtime.ExceptionServices;

namespace CALVAVO.ViewModel.Communication
{
    /// <summary>
    /// Converts between XmlProject and the BinaryProject used by the sensor.
    /// Utilizes the real CALVAVO conversion code built into XS26InteropLibrary.
    /// </summary>
    public class BinaryProject
    {
        /// <summary>
        /// Raised by ToXml when the native BinaryToXML call throws an access violation.
        /// </summary>
        public class Mod64BinaryParseException : System.ArgumentException
        {
            public Mod64BinaryParseException() : base("Access Violation Converting Result To XML")
            {

            }
        }

        public class CrcMismatchException : System.ArgumentException
        {
            public CrcMismatchException() : base("Crc does not validate")
            {

            }
        }

        public class ParseProjectException : System.ArgumentException
        {
            /// <summary>
            /// Splits the packed code from the most significant byte down: 0x01020304 gives
            /// RegionID 1, InstanceID 2, FieldID 3 and ErrorID 4, shown as XB.1.2.3.4. Masking
            /// before shifting keeps each value between 0 and 255, so Convert.ToByte cannot
            /// overflow.
            /// </summary>
            public ParseProjectException(UInt32 errorCode)
            {
                this.ErrorCode = errorCode;
                this.RegionID = System.Convert.ToByte((errorCode & 0xFF000000) >> 24);
                this.InstanceID = System.Convert.ToByte((errorCode & 0x00FF0000) >> 16);
                this.FieldID = System.Convert.ToByte((errorCode & 0x0000FF00) >> 8);
                this.ErrorID = System.Convert.ToByte((errorCode & 0x000000FF));
            }

            public UInt32 ErrorCode { get; private set; }
            public Byte RegionID { get; private set; }
            public Byte InstanceID { get; private set; }
            public Byte FieldID { get; private set; }
            public Byte ErrorID { get; private set; }

            public override String Message
            {
                get
                {
                    return String.Format("(ErrorCode: XB.{0}.{1}.{2}.{3})", this.RegionID, this.InstanceID, this.FieldID, this.ErrorID);
                }
            }
        }

        public class BinaryRuleCheckException : System.ArgumentException
        {
            /// <summary>
            /// The byte order differs from ParseProjectException: region, field, error, then
            /// instance in the lowest byte. 0x01020304 gives RegionID 1, FieldID 2, ErrorID 3 and
            /// InstanceID 4, and the message prints region, instance, field, error, so it reads
            /// RC.1.4.2.3.
            /// </summary>
            public BinaryRuleCheckException(UInt32 errorCode)
            {
                this.ErrorCode = errorCode;
                this.RegionID = System.Convert.ToByte((errorCode & 0xFF000000) >> 24);
                this.FieldID = System.Convert.ToByte((errorCode & 0x00FF0000) >> 16);
                this.ErrorID = System.Convert.ToByte((errorCode & 0x0000FF00) >> 8);
                this.InstanceID = System.Convert.ToByte((errorCode & 0x000000FF));
            }

            public UInt32 ErrorCode { get; private set; }
            public Byte RegionID { get; private set; }
            public Byte InstanceID { get; private set; }
            public Byte FieldID { get; private set; }
            public Byte ErrorID { get; private set; }

            public override String Message
            {
                get
                {
                    return String.Format("(ErrorCode: RC.{0}.{1}.{2}.{3})", this.RegionID, this.InstanceID, this.FieldID, this.ErrorID);
                }
            }
        }

        #region Private Members

        /// <summary>
        /// Each status word is paired with its bitwise complement (0xB59E inverts to 0x4A61, 0x2C3A
        /// to 0xD3C5), and IsConfirmed requires both halves to match.
        /// </summary>
        private const ushort CONFIG_CONFIRMED       = (0xB59E);
        private const ushort CONFIG_CONFIRMED_INV   = (0x4A61);
        private const ushort CONFIG_UNCONFIRMED     = (0x2C3A);
        private const ushort CONFIG_UNCONFIRMED_INV = (0xD3C5);

        // File Marker
        private static readonly System.Guid _fileMarkerGuid = new System.Guid(new Byte[] { 0x14, 0x0e, 0x06, 0x0a, 20, 13, 0x7, 0x1b, 0x13, 0x4c, 0x09, 0x05, 0x13, 0x4f, 0x09, 0x08 });

        // File Version
        private static readonly System.Guid _fileVersionGuid = new System.Guid("e5fc5008-4d16-4b1d-ab3f-1499133c1987");

        /// <summary>
        /// Builds the binary form by serializing the project to XML, compiling it with XMLToBinary
        /// into fixed 32,000-byte configuration and notes buffers, and rule-checking the result. A
        /// null project, a project with build errors, a failed conversion or a failed rule check
        /// each throws before any field is set.
        /// </summary>
        public BinaryProject(CALVAVO.Model.Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }

            if (project.BuildErrors.Count > 0)
            {
                throw new Exception("Cannot convert projects with build errors to binary format.");
            }

            // convert project to XML buffer
            XmlProject xml = new XmlProject(project);

            Byte[] xmlBuffer = xml.ToByteArray();

            // Compress the project
            Byte[] binaryBuffer = new Byte[32000];
            Byte[] notesBuffer = new Byte[32000];
            UInt32 rc = 0;
            UInt32 binaryCRC = 0;
            UInt32 notesSize = 0;
            UInt32 notesCRC = 0;
            UInt32 xmlSize = (UInt32)xmlBuffer.Length;
            UInt32 binSize = (UInt32)binaryBuffer.Length;
            UInt32 notesBufferSize = (UInt32)notesBuffer.Length;

            // rc receives the number of configuration bytes written and notesSize the number of
            // notes bytes; both are used later to trim the streams.
            int xmlToBinaryRetVal = XS26InteropLibrary.XMLToBinary(xmlBuffer, xmlSize, ref binaryBuffer, binSize, ref rc, ref binaryCRC, ref notesBuffer, notesBufferSize, ref notesSize, ref notesCRC);

            // A result of zero or below is an error whose negation is the packed code, so a return
            // of -5 becomes ErrorCode 5, shown as XB.0.0.0.5.
            if (xmlToBinaryRetVal <= 0)
            {
                throw new ParseProjectException((uint)-xmlToBinaryRetVal);
            }
            else
            {
                // The rule check runs on the first rc bytes of the compiled buffer at design-file
                // level; any result other than SC_RULEOK is thrown with its code.
                UInt32 ruleCheckRetVal = XS26InteropLibrary.BinaryRuleCheck((UInt32)ScConfigH.SC_ReturnToRule_t.SC_DEBUG, (UInt32)ScConfigH.SC_RuleCheckLevel_t.DESIGN_FILE, false, binaryBuffer, rc);
                if (ruleCheckRetVal != (UInt32)ScConfigH.RULE_RETCODES_t.SC_RULEOK)
                {
                    throw new BinaryRuleCheckException(ruleCheckRetVal);
                }
            }

            // These streams wrap the fixed buffers, limited to the written lengths, so Length
            // reports the real data size and not 32,000.
            _binaryStream = new System.IO.MemoryStream(binaryBuffer, 0, System.Convert.ToInt32(rc));
            _notesStream = new System.IO.MemoryStream(notesBuffer, 0, System.Convert.ToInt32(notesSize));
            _binaryCRC = binaryCRC;
            _notesCRC = notesCRC;

            _binaryStream.Position = 0;
            _notesStream.Position = 0;
        }

        /// <summary>
        /// Deleting first matters because FileInfo.OpenWrite does not truncate, so writing over a
        /// longer existing file would leave stale trailing bytes.
        /// </summary>
        public void WriteToFile(FileInfo fileInfo)
        {
            if (fileInfo.Exists)
            {
                fileInfo.Delete();
            }

            using (System.IO.FileStream fileStream = fileInfo.OpenWrite())
            {
                WriteToStream(fileStream);
            }
        }

        public void WriteToStream(Stream stream)
        {
            // Disposing the BinaryWriter also closes the stream passed in, so the caller cannot
            // keep writing to it afterwards.
            using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream))
            {
                writer.Write(_fileMarkerGuid.ToByteArray(), 0, 16);
                writer.Write(_fileVersionGuid.ToByteArray(), 0, 16);
                // After the two 16-byte GUIDs come four 4-byte values, giving the 48-byte header
                // TryReadFromFile expects. The payloads follow in the same order as their lengths.
                writer.Write(_binaryCRC);
                writer.Write(_notesCRC);
                writer.Write((UInt32)_binaryStream.Length);
                writer.Write((UInt32)_notesStream.Length);
                writer.Write(_binaryStream.ToArray(), 0, (Int32)_binaryStream.Length);
                writer.Write(_notesStream.ToArray(), 0, (Int32)_notesStream.Length);
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the file is too short, has a different marker or
        /// version GUID, declares a length above Int32.MaxValue, or is shorter than the header plus
        /// both declared lengths. The stored CRCs are passed on as read, and the buffer constructor
        /// can still throw when the notes header is not valid.
        /// </summary>
        public static bool TryReadFromFile(FileInfo fileInfo, out BinaryProject binaryProject)
        {
            binaryProject = null;

            if (fileInfo.Length < 48)
            {
                return false;
            }

            using (System.IO.FileStream fileStream = fileInfo.OpenRead())
            {
                using (System.IO.BinaryReader reader = new System.IO.BinaryReader(fileStream))
                {
                    Byte[] fileMarkerBytes = reader.ReadBytes(16);
                    System.Guid fileMarkerGuid = new System.Guid(fileMarkerBytes);
                    if (fileMarkerGuid != _fileMarkerGuid)
                    {
                        return false;
                    }

                    Byte[] fileVersionBytes = reader.ReadBytes(16);
                    System.Guid fileVersionGuid = new System.Guid(fileVersionBytes);
                    if (fileVersionGuid != _fileVersionGuid)
                    {
                        return false;
                    }

                    UInt32 binArrCRC = reader.ReadUInt32();
                    UInt32 notesArrCRC = reader.ReadUInt32();
                    UInt32 binArrLength = reader.ReadUInt32();
                    UInt32 notesArrLength = reader.ReadUInt32();
                    // The sum is taken in 64 bits so two large lengths cannot wrap around; for
                    // example, lengths of 100 and 20 require a file of at least 168 bytes.
                    Int64 computedLength = (Int64)binArrLength + (Int64)notesArrLength + 48; // 48 = size of file header

                    if (binArrLength > Int32.MaxValue || notesArrLength > Int32.MaxValue)
                    {
                        return false;
                    }

                    if (fileInfo.Length < computedLength)
                    {
                        return false;
                    }

                    Byte[] binaryByteArr = reader.ReadBytes((Int32)binArrLength);
                    Byte[] notesByteArr = reader.ReadBytes((Int32)notesArrLength);
                    binaryProject = new BinaryProject(binaryByteArr, binArrLength, binArrCRC, notesByteArr, notesArrLength, notesArrCRC);
                }
            }

            return !(binaryProject == null);
        }

        private readonly System.IO.MemoryStream _binaryStream;
        private readonly System.IO.MemoryStream _notesStream;
        private readonly UInt32 _binaryCRC;
        private readonly UInt32 _notesCRC;

        /// <summary>
        /// The notes buffer must begin with a valid SC_PCIHeader_t. Only the first binaryBufferSize
        /// and notesBufferSize bytes are used, and they are copied into new streams, so later
        /// changes to the caller's arrays do not reach this object.
        /// </summary>
        public BinaryProject(System.Byte[] binaryBuffer, UInt32 binaryBufferSize, UInt32 binaryCRC, System.Byte[] notesBuffer, UInt32 notesBufferSize, UInt32 notesCRC)
        {
            ScConfigH.SC_PCIHeader_t header = Struct.Deserialize<ScConfigH.SC_PCIHeader_t>(notesBuffer);
            // The notes buffer is rejected unless its header deserializes as valid, and an
            // ArgumentException is thrown in that case.
            if (!header.IsValid)
            {
                throw new ArgumentException("notesBuffer");
            }

            using (System.IO.MemoryStream binaryMemoryStream = new System.IO.MemoryStream(binaryBuffer, 0, (Int32)binaryBufferSize))
            {
                _binaryStream = new System.IO.MemoryStream();
                binaryMemoryStream.CopyTo(_binaryStream);
            }

            using (System.IO.MemoryStream notesMemoryStream = new System.IO.MemoryStream(notesBuffer, 0, (Int32)notesBufferSize))
            {
                _notesStream = new System.IO.MemoryStream();
                notesMemoryStream.CopyTo(_notesStream);
            }

            _binaryCRC = binaryCRC;
            _notesCRC = notesCRC;
        }

        /// <summary>
        /// Takes the configuration and notes buffers, their sizes and their CRCs from a controller
        /// read.
        /// </summary>
        public BinaryProject(ConfigReadFromControllerService service) :
            this(service.ConfigurationBuffer, service.ConfigurationBufferSize, service.ConfigurationCRC, service.NotesBuffer, service.NotesBufferSize, service.NotesCRC)
        {
        }
        #endregion

        #region Public Members

        public uint ConfigurationCRC
        {
            get
            {
                return _binaryCRC;
            }
        }

        public UInt32 NotesCRC
        {
            get
            {
                return _notesCRC;
            }
        }

        public long ConfigurationLength
        {
            get
            {
                return _binaryStream.Length;
            }
        }

        public long NotesLength
        {
            get
            {
                return _notesStream.Length;
            }
        }

        /// <summary>
        /// ToArray returns the whole contents whatever the position; the position is set back to 0
        /// for other users of the stream.
        /// </summary>
        public byte[] ConfigurationToByteArray()
        {
            _binaryStream.Position = 0;
            byte[] arr = _binaryStream.ToArray();
            _binaryStream.Position = 0;
            return arr;
        }

        public byte[] NotesToByteArray()
        {
            _notesStream.Position = 0;
            byte[] arr = _notesStream.ToArray();
            _notesStream.Position = 0;
            return arr;
        }

        /// <summary>
        /// Recomputes the CRC of the configuration bytes through the native library and compares it
        /// with the stored value; any exception yields false.
        /// </summary>
        public Boolean ValidateCRC()
        {
            try
            {
                Byte[] configBytes = this.ConfigurationToByteArray();
                UInt32 computedCRC = XS26InteropLibrary.CalculateCRC(configBytes, (uint)configBytes.Length);

                return computedCRC == this.ConfigurationCRC;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// On .NET Framework this attribute lets the method catch the AccessViolationException that
        /// the native call can raise, which would otherwise be uncatchable.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public XmlProject ToXml()
        {
            const int bufferSize = 1000000;
            // The native converter writes at most this many bytes of XML and returns the count it
            // wrote.
            byte[] binaryOut = new byte[bufferSize];

            // copy binary stream into arrays because binaryStream (System.IO.MemoryStream) can produce a different array if more data is added   
            byte[] binaryStream = _binaryStream.ToArray();
            UInt32 binaryLength = (uint)_binaryStream.Length;

            byte[] notesStream = _notesStream.ToArray();
            UInt32 notesLength = (uint)_notesStream.Length;

            UInt32 amountWritten = (uint)binaryOut.Length;

            int rc = 0;
            try
            {
                rc = XS26InteropLibrary.BinaryToXML(binaryStream, binaryLength, notesStream, notesLength, ref binaryOut, amountWritten);
            }
            catch (AccessViolationException)
            {
                throw new Mod64BinaryParseException();
            }

            // Only a positive count is accepted; it then trims the output, so a result of 4,200
            // leaves a 4,200-byte array.
            if (rc <= 0)
            {
                throw new Exception("XMLToBinary returned value = " + rc.ToString());
            }

            // Remove excess bytes
            Array.Resize<byte>(ref binaryOut, rc);

            // Convert encoding
            binaryOut = Encoding.Convert(Encoding.GetEncoding("ISO-8859-1"), Encoding.UTF8, binaryOut);

            // Get added back into the object
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(binaryOut, 0, binaryOut.Length))
            {
                // XmlProject copies the stream's bytes, so disposing the temporary stream
                // afterwards does not affect the returned object.
                XmlProject xml = new XmlProject(stream);

                return xml;
            }
        }

        #region ConfigHeader_t structure

        // configuration header structure
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        private struct SC_ConfigHeader_t
        {
            /// <summary>
            /// With sequential layout and Pack = 1 the fields are marshalled back to back with no
            /// padding, so the struct maps directly onto the start of the configuration bytes.
            /// </summary>
            public UInt16 Config_Status;	// B59E = confirmed; 2C3A = unconfirmed
            public UInt16 Config_StatusINV;	// 4A61 = confirmed; D3C5 = unconfirmed
            public UInt32 Config_CRC;			// CRC of config

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] PC_Date; // DD-MMM-YYYY\0

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
            public char[] PC_Time; // HH:MM:SS\0

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] PC_Initials; // PC user initials\0

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] User_Date; // If locked - DD-MMM-YYYY\0
            public byte ConfigLockStatus; // 0 = Not locked, N = locked and N is number of times unlocked, up to 5
            public byte Header_Pad0;
            public byte Header_Pad1;
            public byte Header_Pad2;
        }

        public bool IsConfirmed
        {
            get
            {
                // Reads the header from offset 0 of the configuration bytes; a configuration
                // shorter than the struct makes Deserialize throw.
                byte[] bytes = ConfigurationToByteArray();
                SC_ConfigHeader_t header = Deserialize<SC_ConfigHeader_t>(bytes, 0);

                // An unconfirmed header, or one whose inverse word does not match, returns false.
                return (header.Config_Status == CONFIG_CONFIRMED && header.Config_StatusINV == CONFIG_CONFIRMED_INV);
            }
        }
        #endregion

        /// <summary>
        /// Copies only the configuration bytes, not the notes, starting from the beginning of the
        /// stream.
        /// </summary>
        public void CopyTo(System.IO.Stream destStream)
        {
            _binaryStream.Position = 0;
            _binaryStream.CopyTo(destStream);
        }

        /// <summary>
        /// Marshals a struct out of a byte array by copying size bytes from startIndex into
        /// unmanaged memory, reading them back with PtrToStructure and freeing the memory. Throws
        /// ArgumentOutOfRangeException when fewer than Marshal.SizeOf(T) bytes remain after
        /// startIndex.
        /// </summary>
        public static T Deserialize<T>(byte[] bytes, int startIndex) where T : struct
        {
            T t = new T();
            int size = System.Runtime.InteropServices.Marshal.SizeOf(t);
            if (size > bytes.Length - startIndex)
            {
                throw new ArgumentOutOfRangeException("bytes", bytes, "SCPCGUI.LocalizedStrings.Utilities_Struct_InsufficientStructData");
            }

            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            System.Runtime.InteropServices.Marshal.Copy(bytes, startIndex, ptr, size);
            t = (T)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, t.GetType());
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

            return t;
        }
        #endregion
    }
}
