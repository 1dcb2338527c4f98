using System;
using System.IO;
using System.Text;
using CALVAVO.Device;

namespace CALVAVO.GaldeNo
{
  ///<summary>Whether a frame asks or answers</summary>
  public enum FrameKind : byte
  {
    Request = 0,
    Answer = 1
  }

  ///<summary>
  /// One message between the program and a controller, the same on every transport (TCP, TLS,
  /// serial). Little-endian:
  /// <code>
  ///  0  2  marker 0x47 0x4E ("GN")
  ///  2  1  kind (FrameKind)
  ///  3  2  ServiceType of the request
  ///  5  2  sequence number; an answer repeats its request's
  ///  7  2  ResultCode (Success in a request)
  ///  9  4  payload length N
  /// 13  N  payload
  /// 13+N 4 CRC-32 of every byte before it
  /// </code>
  /// The payload of each service is laid out with GaldeNoWriter and read with GaldeNoReader.
  ///</summary>
  public class GaldeNoFrame
  {
    ///<summary>The two bytes every frame starts with</summary>
    public static readonly byte[] Marker = { 0x47, 0x4E };

    ///<summary>Size of the fixed part before the payload</summary>
    public const int HEADER_SIZE = 13;

    ///<summary>Largest payload a frame may carry</summary>
    public const int MAX_PAYLOAD_SIZE = 16 * 1024 * 1024;

    private readonly FrameKind _Kind;
    private readonly ServiceType _ServiceType;
    private readonly ushort _Sequence;
    private readonly ResultCode _Result;
    private readonly byte[] _Payload;

    ///<summary>Constructor; a null payload is an empty one</summary>
    public GaldeNoFrame(FrameKind kind, ServiceType serviceType, ushort sequence, ResultCode result, byte[] payload) {
      _Kind = kind;
      _ServiceType = serviceType;
      _Sequence = sequence;
      _Result = result;
      _Payload = payload ?? new byte[0];
    }

    ///<summary>A request for the service</summary>
    public static GaldeNoFrame CreateRequest(ServiceType serviceType, ushort sequence, byte[] payload) {
      return new GaldeNoFrame(FrameKind.Request, serviceType, sequence, ResultCode.Success, payload);
    }

    public FrameKind Kind {
      get {
        return _Kind;
      }
    }

    public ServiceType ServiceType {
      get {
        return _ServiceType;
      }
    }

    public ushort Sequence {
      get {
        return _Sequence;
      }
    }

    public ResultCode Result {
      get {
        return _Result;
      }
    }

    ///<summary>The service's data; never null</summary>
    public byte[] Payload {
      get {
        return _Payload;
      }
    }

    ///<summary>The frame as it goes on the wire</summary>
    public byte[] ToByteArray() {
      if (_Payload.Length > MAX_PAYLOAD_SIZE) {
        throw (new InvalidDataException("Payload too large: " + _Payload.Length));
      }
      byte[] bytes = new byte[HEADER_SIZE + _Payload.Length + 4];
      bytes[0] = Marker[0];
      bytes[1] = Marker[1];
      bytes[2] = (byte)_Kind;
      BitConverter.GetBytes((ushort)_ServiceType).CopyTo(bytes, 3);
      BitConverter.GetBytes(_Sequence).CopyTo(bytes, 5);
      BitConverter.GetBytes((ushort)_Result).CopyTo(bytes, 7);
      BitConverter.GetBytes((uint)_Payload.Length).CopyTo(bytes, 9);
      _Payload.CopyTo(bytes, HEADER_SIZE);
      uint crc = Crc32(bytes, 0, HEADER_SIZE + _Payload.Length);
      BitConverter.GetBytes(crc).CopyTo(bytes, HEADER_SIZE + _Payload.Length);
      return bytes;
    }

    ///<summary>Writes the frame to the stream in one piece and flushes it</summary>
    public static void Write(Stream stream, GaldeNoFrame frame) {
      byte[] bytes = frame.ToByteArray();
      stream.Write(bytes, 0, bytes.Length);
      stream.Flush();
    }

    ///<summary>
    /// Reads one frame; blocks until it is whole. Throws EndOfStreamException when the stream ends
    /// first, and InvalidDataException when the marker, length or CRC is wrong.
    ///</summary>
    public static GaldeNoFrame Read(Stream stream) {
      byte[] header = ReadExactly(stream, HEADER_SIZE);
      if (header[0] != Marker[0] || header[1] != Marker[1]) {
        throw (new InvalidDataException("Not the start of a frame"));
      }
      uint length = BitConverter.ToUInt32(header, 9);
      if (length > MAX_PAYLOAD_SIZE) {
        throw (new InvalidDataException("Payload too large: " + length));
      }
      byte[] rest = ReadExactly(stream, (int)length + 4);

      byte[] whole = new byte[HEADER_SIZE + length];
      header.CopyTo(whole, 0);
      Array.Copy(rest, 0, whole, HEADER_SIZE, (int)length);
      if (Crc32(whole, 0, whole.Length) != BitConverter.ToUInt32(rest, (int)length)) {
        throw (new InvalidDataException("Frame CRC does not match"));
      }

      byte[] payload = new byte[length];
      Array.Copy(rest, 0, payload, 0, (int)length);
      return new GaldeNoFrame((FrameKind)header[2],
                              (ServiceType)BitConverter.ToUInt16(header, 3),
                              BitConverter.ToUInt16(header, 5),
                              (ResultCode)BitConverter.ToUInt16(header, 7),
                              payload);
    }

    private static byte[] ReadExactly(Stream stream, int count) {
      byte[] buffer = new byte[count];
      int offset = 0;
      while (offset < count) {
        int read = stream.Read(buffer, offset, count - offset);
        if (read <= 0) {
          throw (new EndOfStreamException());
        }
        offset += read;
      }
      return buffer;
    }

    ///<summary>CRC-32 as zip and Ethernet use it (reflected 0xEDB88320, init and final xor 0xFFFFFFFF)</summary>
    public static uint Crc32(byte[] data, int offset, int count) {
      uint crc = 0xFFFFFFFF;
      for (int index = offset; index < offset + count; index++) {
        crc ^= data[index];
        for (int bit = 0; bit < 8; bit++) {
          crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
      }
      return ~crc;
    }
  }

  ///<summary>Builds a frame's payload, little-endian</summary>
  public class GaldeNoWriter
  {
    private readonly MemoryStream _Stream = new MemoryStream();
    private readonly BinaryWriter _Writer;

    public GaldeNoWriter() {
      _Writer = new BinaryWriter(_Stream);
    }

    public GaldeNoWriter Byte(byte value) {
      _Writer.Write(value);
      return this;
    }

    public GaldeNoWriter Bool(bool value) {
      _Writer.Write((byte)(value ? 1 : 0));
      return this;
    }

    public GaldeNoWriter UInt16(ushort value) {
      _Writer.Write(value);
      return this;
    }

    public GaldeNoWriter UInt32(uint value) {
      _Writer.Write(value);
      return this;
    }

    public GaldeNoWriter Int32(int value) {
      _Writer.Write(value);
      return this;
    }

    public GaldeNoWriter Bytes(byte[] value) {
      _Writer.Write(value);
      return this;
    }

    ///<summary>The four ASCII digits of a PIN (a corporate '*' is not sent)</summary>
    public GaldeNoWriter Pin(string pin) {
      _Writer.Write(new Password(pin ?? string.Empty).PasswordBytes);
      return this;
    }

    ///<summary>One length byte and at most 32 ASCII bytes</summary>
    public GaldeNoWriter Ascii(string value) {
      byte[] bytes = Encoding.ASCII.GetBytes(value ?? string.Empty);
      int length = Math.Min(bytes.Length, 32);
      _Writer.Write((byte)length);
      _Writer.Write(bytes, 0, length);
      return this;
    }

    public byte[] ToArray() {
      _Writer.Flush();
      return _Stream.ToArray();
    }
  }

  ///<summary>Reads a frame's payload, little-endian; throws EndOfStreamException when it is too short</summary>
  public class GaldeNoReader
  {
    private readonly BinaryReader _Reader;

    public GaldeNoReader(byte[] payload) {
      _Reader = new BinaryReader(new MemoryStream(payload ?? new byte[0]));
    }

    ///<summary>Bytes not read yet</summary>
    public long Remaining {
      get {
        return _Reader.BaseStream.Length - _Reader.BaseStream.Position;
      }
    }

    public byte Byte() {
      return _Reader.ReadByte();
    }

    public bool Bool() {
      return _Reader.ReadByte() != 0;
    }

    public ushort UInt16() {
      return _Reader.ReadUInt16();
    }

    public uint UInt32() {
      return _Reader.ReadUInt32();
    }

    public int Int32() {
      return _Reader.ReadInt32();
    }

    public byte[] Bytes(int count) {
      byte[] bytes = _Reader.ReadBytes(count);
      if (bytes.Length != count) {
        throw (new EndOfStreamException());
      }
      return bytes;
    }

    ///<summary>The four ASCII digits of a PIN</summary>
    public string Pin() {
      return Encoding.ASCII.GetString(Bytes((int)Password.PASSWORD_SIZE_BYTES));
    }

    public string Ascii() {
      int length = _Reader.ReadByte();
      return Encoding.ASCII.GetString(Bytes(length));
    }

    public SoftwareVersion Version() {
      byte major = _Reader.ReadByte();
      byte minor = _Reader.ReadByte();
      ushort build = _Reader.ReadUInt16();
      return new SoftwareVersion(major, minor, build);
    }

    public DateTime DateTime() {
      ushort year = _Reader.ReadUInt16();
      byte month = _Reader.ReadByte();
      byte day = _Reader.ReadByte();
      byte hour = _Reader.ReadByte();
      byte minute = _Reader.ReadByte();
      byte second = _Reader.ReadByte();
      return new DateTime(year, month, day, hour, minute, second);
    }
  }
}
