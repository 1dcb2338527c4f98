// Stand-in for the native CALVAVO.Interop.dll (the controller's own XML-to-binary converter and
// rule checker), which cannot be had. See README.md, "Stand-ins".
// It keeps the native library's calls and lays its binary out as the program reads it; what the
// binary carries is the project XML itself, compressed, not the controller's own configuration
// format.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using CALVAVO.XM;

namespace CALVAVO
{
    /// <summary>
    /// Converts a project between its XML form (.xsc) and the configuration binary with its notes,
    /// checks such a binary and computes its CRC.
    /// </summary>
    /// <remarks>
    /// Configuration binary (little-endian):
    /// <code>
    ///  0  UInt16   Config_Status      0x2C3A unconfirmed (0xB59E confirmed)
    ///  2  UInt16   Config_StatusINV   0xD3C5 unconfirmed (0x4A61 confirmed), Config_Status ^ 0xFFFF
    ///  4  UInt32   Config_CRC         CRC-32 of the bytes from offset 76 to the end
    ///  8  char[12] PC_Date            zeros
    /// 20  char[8]  PC_Time            zeros
    /// 28  char[32] PC_Initials        zeros
    /// 60  char[12] User_Date          zeros
    /// 72  byte     ConfigLockStatus   0, not locked
    /// 73  byte[3]  Header_Pad0..2     zeros
    /// 76  UInt32   Payload_Size       bytes of payload from offset 84; the binary ends there
    /// 80  UInt32   Xml_Size           bytes of the XML text once inflated
    /// 84  byte[]   Payload            the XML text, raw deflate
    /// </code>
    /// Offsets 0 to 75 are SC_ConfigHeader_t as BinaryProject reads it. Config_CRC leaves the
    /// header out, since a device changes its status and lock fields; the CRC XMLToBinary reports
    /// covers the whole binary. The notes are one ScConfigH.SC_PCIHeader_t naming this binary's size
    /// and Config_CRC.
    /// <para>
    /// Packed codes. XMLToBinary returns the negated code, bytes region, instance, field and error
    /// from the high byte down (BinaryProject.ParseProjectException). BinaryRuleCheck returns the
    /// code and BinaryToXML its negation, bytes region, field, error and instance from the high byte
    /// down (BinaryProject.BinaryRuleCheckException). Regions: 1 the call's arguments (field: the
    /// parameter's position, from 1), 2 the XML (instance and field: line and column of a syntax
    /// error, at most 255), 3 the configuration header and 4 the configuration body (field: the
    /// member's position in the layout above, counted from 1 in each part; 0 for the part as a
    /// whole), 5 the notes header (field: the member's position in SC_PCIHeader_t; 0 for the whole).
    /// Errors: 1 missing or too short, 2 bad value, 3 does not match, 4 beyond the array, 5 cannot be
    /// written as ISO-8859-1 XML, 6 buffer too small, 7 not confirmed.
    /// </para>
    /// </remarks>
    public static class XS26InteropLibrary
    {
        #region Layout

        private const ushort CONFIG_CONFIRMED = 0xB59E;
        private const ushort CONFIG_UNCONFIRMED = 0x2C3A;
        private const ushort CONFIG_UNCONFIRMED_INV = 0xD3C5;

        private const int OFFSET_STATUS = 0;
        private const int OFFSET_STATUS_INV = 2;
        private const int OFFSET_CONFIG_CRC = 4;
        private const int CONFIG_HEADER_SIZE = 76;
        private const int OFFSET_PAYLOAD_SIZE = 76;
        private const int OFFSET_XML_SIZE = 80;
        private const int OFFSET_PAYLOAD = 84;

        private const string XML_DECLARATION = "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>";

        #endregion

        #region Packed codes

        private const byte REGION_ARGUMENTS = 1;
        private const byte REGION_XML = 2;
        private const byte REGION_CONFIG_HEADER = 3;
        private const byte REGION_CONFIG_BODY = 4;
        private const byte REGION_NOTES = 5;

        private const byte FIELD_STATUS = 1;
        private const byte FIELD_STATUS_INV = 2;
        private const byte FIELD_CONFIG_CRC = 3;
        private const byte FIELD_PAYLOAD_SIZE = 1;
        private const byte FIELD_XML_SIZE = 2;
        private const byte FIELD_PAYLOAD = 3;
        private const byte FIELD_NOTES_SIZE = 3;
        private const byte FIELD_NOTES_CONFIG_SIZE = 4;
        private const byte FIELD_NOTES_CONFIG_CRC = 5;

        private const byte ERROR_MISSING = 1;
        private const byte ERROR_BAD_VALUE = 2;
        private const byte ERROR_MISMATCH = 3;
        private const byte ERROR_OUT_OF_RANGE = 4;
        private const byte ERROR_NOT_REPRESENTABLE = 5;
        private const byte ERROR_TOO_SMALL = 6;
        private const byte ERROR_NOT_CONFIRMED = 7;

        /// <summary>
        /// Negated packed code in ParseProjectException's order: region, instance, field, error.
        /// </summary>
        private static int ParseError(byte region, byte instance, byte field, byte error)
        {
            return -(int)(((UInt32)region << 24) | ((UInt32)instance << 16) | ((UInt32)field << 8) | error);
        }

        /// <summary>
        /// Packed code in BinaryRuleCheckException's order: region, field, error, instance.
        /// </summary>
        private static UInt32 RuleError(byte region, byte field, byte error, byte instance)
        {
            return ((UInt32)region << 24) | ((UInt32)field << 16) | ((UInt32)error << 8) | instance;
        }

        private static byte Clip(int value)
        {
            return (byte)Math.Max(0, Math.Min(255, value));
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Converts xmlSize bytes of project XML into a configuration binary and its notes, written
        /// to the start of binaryBuffer and notesBuffer. Returns the binary's size, or a negated
        /// packed code when the XML is empty, not well-formed or cannot be carried, or a buffer is
        /// too small; the outputs are left untouched then.
        /// </summary>
        public static int XMLToBinary(byte[] xml, UInt32 xmlSize,
            ref byte[] binaryBuffer, UInt32 binaryBufferSize, ref UInt32 binarySize, ref UInt32 binaryCRC,
            ref byte[] notesBuffer, UInt32 notesBufferSize, ref UInt32 notesSize, ref UInt32 notesCRC)
        {
            if (xml == null) return ParseError(REGION_ARGUMENTS, 0, 1, ERROR_MISSING);
            if (xmlSize > xml.Length) return ParseError(REGION_ARGUMENTS, 0, 2, ERROR_OUT_OF_RANGE);
            if (binaryBuffer == null) return ParseError(REGION_ARGUMENTS, 0, 3, ERROR_MISSING);
            if (notesBuffer == null) return ParseError(REGION_ARGUMENTS, 0, 7, ERROR_MISSING);
            if (IsBlank(xml, xmlSize)) return ParseError(REGION_XML, 0, 0, ERROR_MISSING);

            XmlDocument document;
            try
            {
                document = LoadXml(xml, xmlSize);
            }
            catch (XmlException e)
            {
                return ParseError(REGION_XML, Clip(e.LineNumber), Clip(e.LinePosition), ERROR_BAD_VALUE);
            }

            byte[] text;
            try
            {
                text = ToIsoText(document);
            }
            catch (Exception e) when (e is ArgumentException || e is XmlException || e is InvalidOperationException)
            {
                return ParseError(REGION_XML, 0, 0, ERROR_NOT_REPRESENTABLE);
            }

            byte[] payload = Deflate(text);
            var binary = new byte[OFFSET_PAYLOAD + payload.Length];
            BitConverter.GetBytes(CONFIG_UNCONFIRMED).CopyTo(binary, OFFSET_STATUS);
            BitConverter.GetBytes(CONFIG_UNCONFIRMED_INV).CopyTo(binary, OFFSET_STATUS_INV);
            BitConverter.GetBytes((UInt32)payload.Length).CopyTo(binary, OFFSET_PAYLOAD_SIZE);
            BitConverter.GetBytes((UInt32)text.Length).CopyTo(binary, OFFSET_XML_SIZE);
            payload.CopyTo(binary, OFFSET_PAYLOAD);
            UInt32 configCRC = Crc32.Compute(binary, CONFIG_HEADER_SIZE, binary.Length - CONFIG_HEADER_SIZE);
            BitConverter.GetBytes(configCRC).CopyTo(binary, OFFSET_CONFIG_CRC);

            var header = new ScConfigH.SC_PCIHeader_t
            {
                Signature = ScConfigH.PCI_SIGNATURE,
                HeaderSize = ScConfigH.PCI_HEADER_SIZE,
                NotesSize = ScConfigH.PCI_HEADER_SIZE,
                Config_Size = (UInt32)binary.Length,
                Config_CRC = configCRC
            };
            header.Header_CRC = header.ComputeHeaderCRC();
            byte[] notes = header.ToByteArray();

            if (binary.Length > Math.Min(binaryBufferSize, (UInt32)binaryBuffer.Length))
            {
                return ParseError(REGION_ARGUMENTS, 0, 3, ERROR_TOO_SMALL);
            }
            if (notes.Length > Math.Min(notesBufferSize, (UInt32)notesBuffer.Length))
            {
                return ParseError(REGION_ARGUMENTS, 0, 7, ERROR_TOO_SMALL);
            }

            binary.CopyTo(binaryBuffer, 0);
            binarySize = (UInt32)binary.Length;
            binaryCRC = Crc32.Compute(binary, 0, binary.Length);
            notes.CopyTo(notesBuffer, 0);
            notesSize = (UInt32)notes.Length;
            notesCRC = Crc32.Compute(notes, 0, notes.Length);
            return binary.Length;
        }

        /// <summary>
        /// Gives back the project XML of a configuration binary and its notes, as ISO-8859-1 text
        /// (plain ASCII, other characters written as character references) at the start of
        /// xmlBuffer. Returns the text's size, or a negated packed code when the binary or the notes
        /// are damaged or do not belong together, or xmlBuffer is too small.
        /// </summary>
        public static int BinaryToXML(byte[] binary, UInt32 binarySize, byte[] notes, UInt32 notesSize, ref byte[] xmlBuffer, UInt32 xmlBufferSize)
        {
            if (binary == null) return -(int)RuleError(REGION_ARGUMENTS, 1, ERROR_MISSING, 0);
            if (binarySize > binary.Length) return -(int)RuleError(REGION_ARGUMENTS, 2, ERROR_OUT_OF_RANGE, 0);
            if (notes == null) return -(int)RuleError(REGION_ARGUMENTS, 3, ERROR_MISSING, 0);
            if (notesSize > notes.Length) return -(int)RuleError(REGION_ARGUMENTS, 4, ERROR_OUT_OF_RANGE, 0);
            if (xmlBuffer == null) return -(int)RuleError(REGION_ARGUMENTS, 5, ERROR_MISSING, 0);

            byte[] text;
            UInt32 code = CheckConfiguration(binary, binarySize, false, out text);
            if (code != (UInt32)ScConfigH.RULE_RETCODES_t.SC_RULEOK) return -(int)code;

            ScConfigH.SC_PCIHeader_t? found = ScConfigH.SC_PCIHeader_t.FromByteArray(notes, notesSize);
            if (found == null) return -(int)RuleError(REGION_NOTES, 0, ERROR_MISSING, 0);
            ScConfigH.SC_PCIHeader_t header = found.Value;
            if (!header.IsValid) return -(int)RuleError(REGION_NOTES, 0, ERROR_BAD_VALUE, 0);
            if (header.NotesSize > notesSize) return -(int)RuleError(REGION_NOTES, FIELD_NOTES_SIZE, ERROR_OUT_OF_RANGE, 0);
            if (header.Config_Size != binarySize) return -(int)RuleError(REGION_NOTES, FIELD_NOTES_CONFIG_SIZE, ERROR_MISMATCH, 0);
            if (header.Config_CRC != BitConverter.ToUInt32(binary, OFFSET_CONFIG_CRC))
            {
                return -(int)RuleError(REGION_NOTES, FIELD_NOTES_CONFIG_CRC, ERROR_MISMATCH, 0);
            }

            if (text.Length > Math.Min(xmlBufferSize, (UInt32)xmlBuffer.Length))
            {
                return -(int)RuleError(REGION_ARGUMENTS, 5, ERROR_TOO_SMALL, 0);
            }
            text.CopyTo(xmlBuffer, 0);
            return text.Length;
        }

        /// <summary>
        /// Checks the structure of binarySize bytes of configuration binary: the status pair, the
        /// sizes, Config_CRC, and that the payload inflates to Xml_Size bytes; with confirmedRequired
        /// the configuration must also be confirmed. Returns SC_RULEOK or the packed code of the first
        /// rule that fails. ruleCheckLevel must be DESIGN_FILE, the one level the stand-in knows;
        /// returnToRule is taken as SC_DEBUG always is: the failing rule's code comes back.
        /// </summary>
        public static UInt32 BinaryRuleCheck(UInt32 returnToRule, UInt32 ruleCheckLevel, bool confirmedRequired, byte[] binary, UInt32 binarySize)
        {
            if (ruleCheckLevel != (UInt32)ScConfigH.SC_RuleCheckLevel_t.DESIGN_FILE) return RuleError(REGION_ARGUMENTS, 2, ERROR_BAD_VALUE, 0);
            if (binary == null) return RuleError(REGION_ARGUMENTS, 4, ERROR_MISSING, 0);
            if (binarySize > binary.Length) return RuleError(REGION_ARGUMENTS, 5, ERROR_OUT_OF_RANGE, 0);

            byte[] text;
            return CheckConfiguration(binary, binarySize, confirmedRequired, out text);
        }

        /// <summary>
        /// CRC-32 of the first size bytes of data (see Crc32); XMLToBinary reports this CRC of the
        /// whole binary and of the notes.
        /// </summary>
        public static UInt32 CalculateCRC(byte[] data, UInt32 size)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (size > data.Length) throw new ArgumentOutOfRangeException("size");
            return Crc32.Compute(data, 0, (int)size);
        }

        /// <summary>
        /// The major part of this assembly's version.
        /// </summary>
        public static UInt32 GetLibraryVersion()
        {
            return (UInt32)typeof(XS26InteropLibrary).Assembly.GetName().Version.Major;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Runs the structure rules on a binary whose size is within its array; on success text holds
        /// the inflated XML text.
        /// </summary>
        private static UInt32 CheckConfiguration(byte[] binary, UInt32 binarySize, bool confirmedRequired, out byte[] text)
        {
            text = null;
            if (binarySize < CONFIG_HEADER_SIZE) return RuleError(REGION_CONFIG_HEADER, 0, ERROR_MISSING, 0);

            ushort status = BitConverter.ToUInt16(binary, OFFSET_STATUS);
            ushort statusInv = BitConverter.ToUInt16(binary, OFFSET_STATUS_INV);
            if ((ushort)(status ^ statusInv) != 0xFFFF) return RuleError(REGION_CONFIG_HEADER, FIELD_STATUS_INV, ERROR_MISMATCH, 0);
            bool confirmed = status == CONFIG_CONFIRMED;
            if (!confirmed && status != CONFIG_UNCONFIRMED) return RuleError(REGION_CONFIG_HEADER, FIELD_STATUS, ERROR_BAD_VALUE, 0);
            if (confirmedRequired && !confirmed) return RuleError(REGION_CONFIG_HEADER, FIELD_STATUS, ERROR_NOT_CONFIRMED, 0);

            if (binarySize < OFFSET_PAYLOAD) return RuleError(REGION_CONFIG_BODY, 0, ERROR_MISSING, 0);
            UInt32 payloadSize = BitConverter.ToUInt32(binary, OFFSET_PAYLOAD_SIZE);
            if ((UInt64)OFFSET_PAYLOAD + payloadSize != binarySize) return RuleError(REGION_CONFIG_BODY, FIELD_PAYLOAD_SIZE, ERROR_MISMATCH, 0);

            UInt32 configCRC = BitConverter.ToUInt32(binary, OFFSET_CONFIG_CRC);
            if (Crc32.Compute(binary, CONFIG_HEADER_SIZE, (int)binarySize - CONFIG_HEADER_SIZE) != configCRC)
            {
                return RuleError(REGION_CONFIG_HEADER, FIELD_CONFIG_CRC, ERROR_MISMATCH, 0);
            }

            UInt32 xmlSize = BitConverter.ToUInt32(binary, OFFSET_XML_SIZE);
            byte[] inflated = Inflate(binary, OFFSET_PAYLOAD, (int)payloadSize, xmlSize);
            if (inflated == null) return RuleError(REGION_CONFIG_BODY, FIELD_PAYLOAD, ERROR_BAD_VALUE, 0);
            if (inflated.Length != xmlSize) return RuleError(REGION_CONFIG_BODY, FIELD_XML_SIZE, ERROR_MISMATCH, 0);

            text = inflated;
            return (UInt32)ScConfigH.RULE_RETCODES_t.SC_RULEOK;
        }

        /// <summary>
        /// True when the XML holds nothing but white space, zeros or a byte order mark.
        /// </summary>
        private static bool IsBlank(byte[] xml, UInt32 xmlSize)
        {
            for (int i = 0; i < xmlSize; i++)
            {
                byte b = xml[i];
                bool bom = i < 3 && (b == 0xEF || b == 0xBB || b == 0xBF);
                if (b != 0 && b != (byte)' ' && b != (byte)'\t' && b != (byte)'\r' && b != (byte)'\n' && !bom)
                {
                    return false;
                }
            }
            return true;
        }

        private static XmlDocument LoadXml(byte[] xml, UInt32 xmlSize)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            using (var stream = new MemoryStream(xml, 0, (int)xmlSize))
            using (var reader = XmlReader.Create(stream, settings))
            {
                document.Load(reader);
            }
            return document;
        }

        /// <summary>
        /// The document as ISO-8859-1 text that is plain ASCII: an ISO-8859-1 declaration, then the
        /// nodes with every other character written as a character reference, so the text reads the
        /// same whether it is taken as ISO-8859-1 or as UTF-8. Throws when a character outside ASCII
        /// stands where no reference may (names, comments).
        /// </summary>
        private static byte[] ToIsoText(XmlDocument document)
        {
            using (var stream = new MemoryStream())
            {
                byte[] declaration = Encoding.ASCII.GetBytes(XML_DECLARATION);
                stream.Write(declaration, 0, declaration.Length);

                var settings = new XmlWriterSettings
                {
                    Encoding = new ASCIIEncoding(),
                    OmitXmlDeclaration = true,
                    NewLineHandling = NewLineHandling.Entitize,
                    CloseOutput = false
                };
                using (var writer = XmlWriter.Create(stream, settings))
                {
                    foreach (XmlNode node in document.ChildNodes)
                    {
                        if (node.NodeType != XmlNodeType.XmlDeclaration)
                        {
                            node.WriteTo(writer);
                        }
                    }
                }
                return stream.ToArray();
            }
        }

        private static byte[] Deflate(byte[] data)
        {
            using (var stream = new MemoryStream())
            {
                using (var deflate = new DeflateStream(stream, CompressionMode.Compress, true))
                {
                    deflate.Write(data, 0, data.Length);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Inflates count bytes of data from offset, reading at most limit + 1 bytes so a wrong size
        /// shows without inflating more; null when the bytes are not deflate data.
        /// </summary>
        private static byte[] Inflate(byte[] data, int offset, int count, UInt32 limit)
        {
            try
            {
                using (var input = new MemoryStream(data, offset, count))
                using (var inflate = new DeflateStream(input, CompressionMode.Decompress))
                using (var output = new MemoryStream())
                {
                    var block = new byte[4096];
                    int read;
                    while ((UInt64)output.Length <= limit && (read = inflate.Read(block, 0, block.Length)) > 0)
                    {
                        output.Write(block, 0, read);
                    }
                    return output.ToArray();
                }
            }
            catch (Exception e) when (e is InvalidDataException || e is IOException)
            {
                return null;
            }
        }

        #endregion
    }
}
