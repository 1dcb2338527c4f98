namespace CALVAVO.Networking
{
  ///<summary>Encapsulates the MAC address</summary>
  public class MACAddress
  {
    ///<summary>MAC address byte array size of 6 bytes</summary>
    public static readonly uint ADDRESS_SIZE_BYTES = 6;

    ///<summary>Local data representation of MAC address</summary>
    private readonly byte[] _AddressBytes = new byte[ADDRESS_SIZE_BYTES];

    ///<summary>Default constructor</summary>
    public MACAddress() {
      _AddressBytes[0] = 0;
      _AddressBytes[1] = 0;
      _AddressBytes[2] = 0;
      _AddressBytes[3] = 0;
      _AddressBytes[4] = 0;
      _AddressBytes[5] = 0;
    }

    ///<summary>Returns or assigns the byte zero of the MAC address</summary>
    public byte Byte0 {
      get {
        return _AddressBytes[0];
      }
      set {
        _AddressBytes[0] = value;
      }
    }

    ///<summary>Returns or assigns the byte one of the MAC address</summary>
    public byte Byte1 {
      get {
        return _AddressBytes[1];
      }
      set {
        _AddressBytes[1] = value;
      }
    }

    ///<summary>Returns or assigns the byte two of the MAC address</summary>
    public byte Byte2 {
      get {
        return _AddressBytes[2];
      }
      set {
        _AddressBytes[2] = value;
      }
    }
    ///<summary>Returns or assigns the byte three of the MAC address</summary>
    public byte Byte3 {
      get {
        return _AddressBytes[3];
      }
      set {
        _AddressBytes[3] = value;
      }
    }

    ///<summary>Returns or assigns the byte four of the MAC address</summary>
    public byte Byte4 {
      get {
        return _AddressBytes[4];
      }
      set {
        _AddressBytes[4] = value;
      }
    }

    ///<summary>Returns or assigns the byte five of the MAC address</summary>
    public byte Byte5 {
      get {
        return _AddressBytes[5];
      }
      set {
        _AddressBytes[5] = value;
      }
    }

    ///<summary>Returns the byte array containing the MAC address</summary>
    public byte[] AddressBytes {
      get {
        // Returns the internal array itself, not a copy, so writes through it change this address;
        // there is no validity check on any byte.
        return _AddressBytes;
      }
    }
  }
}
