using System;

namespace CALVAVO.Networking
{
  ///<summary>
  /// An Ethernet link option as the controller stores it: a speed byte (0 for auto-negotiation,
  /// else 10 or 100 Mbps) and a duplex byte (1 for full duplex).
  ///</summary>
  public class LinkOption
  {
    ///<summary>Speed value that stands for auto-negotiation</summary>
    private const ushort AUTO_NEGOTIATE_SPEED = 0;

    ///<summary>Local value containing the link option</summary>
    private readonly LinkOptionType _LinkOptionType;

    ///<summary>Constructor from a link option</summary>
    public LinkOption(LinkOptionType linkOptionType) {
      _LinkOptionType = linkOptionType;
    }

    ///<summary>Constructor from the stored speed and duplex values</summary>
    public LinkOption(ushort speed, ushort duplex) {
      bool fullDuplex = duplex == 1;
      switch (speed) {
        case AUTO_NEGOTIATE_SPEED:
          _LinkOptionType = LinkOptionType.AUTO_NEGOTIATE;
          break;
        case 10:
          _LinkOptionType = fullDuplex ? LinkOptionType.FULL_DUPLEX_10_MBPS : LinkOptionType.HALF_DUPLEX_10_MBPS;
          break;
        case 100:
          _LinkOptionType = fullDuplex ? LinkOptionType.FULL_DUPLEX_100_MBPS : LinkOptionType.HALF_DUPLEX_100_MBPS;
          break;
        default:
          throw (new ArgumentOutOfRangeException("speed", speed, "Expecting 0, 10 or 100"));
      }
    }

    ///<summary>Returns the link option</summary>
    public LinkOptionType LinkOptionType {
      get {
        return _LinkOptionType;
      }
    }

    ///<summary>Returns the speed byte then the duplex byte</summary>
    public byte[] SerializeToByteArray() {
      switch (_LinkOptionType) {
        case LinkOptionType.FULL_DUPLEX_10_MBPS:
          return new byte[] { 10, 1 };
        case LinkOptionType.FULL_DUPLEX_100_MBPS:
          return new byte[] { 100, 1 };
        case LinkOptionType.HALF_DUPLEX_10_MBPS:
          return new byte[] { 10, 0 };
        case LinkOptionType.HALF_DUPLEX_100_MBPS:
          return new byte[] { 100, 0 };
        default:
          return new byte[] { (byte)AUTO_NEGOTIATE_SPEED, 0 };
      }
    }
  }
}
