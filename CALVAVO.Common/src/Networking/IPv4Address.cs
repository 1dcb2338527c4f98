using System;

namespace CALVAVO.Networking
{
  ///<summary>Specifies available Ethernet link options</summary>
  public enum LinkOptionType
  {
    AUTO_NEGOTIATE,
    FULL_DUPLEX_10_MBPS,
    FULL_DUPLEX_100_MBPS,
    HALF_DUPLEX_10_MBPS,
    HALF_DUPLEX_100_MBPS
  }

  public class IPv4Address
  {
    ///<summary>IP address byte array size of 4 bytes</summary>
    public static readonly uint ADDRESS_SIZE_BYTES = 4;

    ///<summary>Returns the default IP Address of 192.168.0.254</summary>
    public static readonly IPv4Address DefaultIPAddress = new IPv4Address(192, 168, 0, 254);

    ///<summary>Returns the default Subnet Mask of 255.255.255.0</summary>
    public static readonly IPv4Address DefaultSubnetMask = new IPv4Address(255, 255, 255, 0);

    ///<summary>Local data representation of IP address</summary>
    private readonly byte[] _AddressBytes = new byte[ADDRESS_SIZE_BYTES];

    ///<summary>Default constructor</summary>
    public IPv4Address() {
      _AddressBytes[0] = 0;
      _AddressBytes[1] = 0;
      _AddressBytes[2] = 0;
      _AddressBytes[3] = 0;
    }

    ///<summary>Constructor - initial address specified via constructed components</summary>
    public IPv4Address(byte byte0, byte byte1, byte byte2, byte byte3) {
      _AddressBytes[0] = byte0;
      _AddressBytes[1] = byte1;
      _AddressBytes[2] = byte2;
      _AddressBytes[3] = byte3;
    }

    ///<summary>Constructor - initial address specified in integer format</summary>
    public IPv4Address(uint integerVal) {
      // Splits a big-endian integer into octets, so 0xC0A800FE gives 192, 168, 0, 254; AsUINT
      // reverses this.
      _AddressBytes[0] = (byte)((integerVal >> 24) & 0x000000ff);
      _AddressBytes[1] = (byte)((integerVal >> 16) & 0x000000ff);
      _AddressBytes[2] = (byte)((integerVal >> 8) & 0x000000ff);
      _AddressBytes[3] = (byte)((integerVal >> 0) & 0x000000ff);
    }

    ///<summary>Constructor from the four address bytes, most significant first</summary>
    public IPv4Address(byte[] addressBytes) {
      if (addressBytes == null) {
        throw (new ArgumentNullException("addressBytes"));
      }
      if (addressBytes.Length != ADDRESS_SIZE_BYTES) {
        throw (new ArgumentOutOfRangeException("addressBytes", "Expecting " + ADDRESS_SIZE_BYTES + " address bytes"));
      }
      addressBytes.CopyTo(_AddressBytes, 0);
    }

    ///<summary>Indicates if the supplied IP address is same as this IP address</summary>
    public bool DoesMatch(IPv4Address otherIPAddress) {
      if (otherIPAddress == null) {
        throw (new ArgumentNullException("otherIPAddress"));
      }

      // Compares octets one at a time and returns false at the first difference.
      for (int index = 0; index < ADDRESS_SIZE_BYTES; index++) {
        if (_AddressBytes[index] != otherIPAddress._AddressBytes[index]) {
          return false;
        }
      }
      return true;
    }

    ///<summary>Copies supplied IP address into this IP address</summary>
    public void Copy(IPv4Address otherIPAddress) {
      // Copies values rather than sharing the other array, so later changes to either address do
      // not affect the other.
      _AddressBytes[0] = otherIPAddress._AddressBytes[0];
      _AddressBytes[1] = otherIPAddress._AddressBytes[1];
      _AddressBytes[2] = otherIPAddress._AddressBytes[2];
      _AddressBytes[3] = otherIPAddress._AddressBytes[3];
    }

    ///<summary>Returns or assigns the IP address as a string</summary>
    ///<remarks>Set will throw an exception if invalid address is provided</remarks>
    public string Text {
      get {

        string returnString;

        returnString = _AddressBytes[0].ToString();
        returnString += ".";
        returnString += _AddressBytes[1].ToString();
        returnString += ".";
        returnString += _AddressBytes[2].ToString();
        returnString += ".";
        returnString += _AddressBytes[3].ToString();

        return (returnString);
      }
      set {
        if (value == null) {
          throw (new ArgumentNullException("value"));
        }

        // Needs exactly four dot-separated parts; "1.2.3" or "1.2.3.4.5" throws before any octet
        // changes.
        String[] ipElements = value.Split('.');
        int index;

        if (ipElements.Length != ADDRESS_SIZE_BYTES) {
          throw (new Exception("Expecting standard numerical ip address string"));
        }

        for (index = 0; index < ADDRESS_SIZE_BYTES; index++) {
          // Convert.ToInt32 throws on text that is not a number; octets parsed before the failing
          // part have already been written, so a failed set can leave the address partly changed.
          int octet = Convert.ToInt32(ipElements[index]);

          if (octet < 0 || octet > 255) {
            throw (new ArgumentOutOfRangeException("invalid IP address octet value"));
          }

          _AddressBytes[index] = Convert.ToByte(octet);
        }
      }
    }

    ///<summary>Returns or assigns the byte zero of the IP address</summary>
    public byte Byte0 {
      get {
        return _AddressBytes[0];
      }
      set {
        _AddressBytes[0] = value;
      }
    }

    ///<summary>Returns or assigns the byte one of the IP address</summary>
    public byte Byte1 {
      get {
        return _AddressBytes[1];
      }
      set {
        _AddressBytes[1] = value;
      }
    }

    ///<summary>Returns or assigns the byte two of the IP address</summary>
    public byte Byte2 {
      get {
        return _AddressBytes[2];
      }
      set {
        _AddressBytes[2] = value;
      }
    }

    ///<summary>Returns or assigns the byte three of the IP address</summary>
    public byte Byte3 {
      get {
        return _AddressBytes[3];
      }
      set {
        _AddressBytes[3] = value;
      }
    }

    ///<summary>Returns the integer representation of the IP address</summary>
    public uint AsUINT {
      get {
        return ((uint)Byte0 << 24) | ((uint)Byte1 << 16) | ((uint)Byte2 << 8) | (uint)Byte3;
      }
    }

    ///<summary>Returns the byte array containing the IP address</summary>
    public byte[] AddressBytes {
      get {
        // Returns the internal array itself, so writes through it change this address.
        return _AddressBytes;
      }
    }

    ///<summary>Determines if supplied IP address is valid</summary>
    ///<remarks>
    /// Addresses whose first octet is above 223 are rejected, as are loop back addresses of the
    /// form 127.0.0.x.
    ///</remarks>
    static public bool IsIPAddressValid(IPv4Address ipAddress) {
      if (ipAddress == null) {
        throw (new ArgumentNullException("ipAddress"));
      }

      if (ipAddress.Byte0 > 223) {
        return false;
      }

      if (ipAddress.Byte0 == 127 && ipAddress.Byte1 == 0 && ipAddress.Byte2 == 0) {
        return false;
      }

      return true;
    }

    ///<summary>Determines if supplied gateway address is valid or not</summary>
    ///<remarks>Applies the same rules as for an IP address</remarks>
    static public bool IsGateAddressValid(IPv4Address gatewayAddress) {
      return (IsIPAddressValid(gatewayAddress));
    }

    ///<summary>Determines if supplied subnet mask is valid or not</summary>
    ///<remarks>
    /// Invalid subnet masks include...
    /// ------------------------------
    /// 255.255.255.255
    ///</remarks>
    static public bool IsSubNetMaskValid(IPv4Address subnetMask) {

      if (subnetMask == null) {
        throw (new ArgumentNullException("subnetMask"));

      }

      if (subnetMask.Byte0 == 255 && subnetMask.Byte1 == 255 && subnetMask.Byte2 == 255 && subnetMask.Byte3 == 255) {
        return false;

      }

      return true;
    }
  }
}
