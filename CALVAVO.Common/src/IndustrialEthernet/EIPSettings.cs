/*
 * Holds three Ethernet/IP data handling options. Their defaults are unswapped character bytes,
 * 32-bit values sent as SEND_LSW_THEN_MSW, and LENGTH_32_BIT for strings. Each setter stores its
 * value unchecked.
 */
using CALVAVO.Networking;
using CALVAVO.Device;

namespace CALVAVO.IndustrialEthernet
{
  ///<summary>Specifies Ethernet/IP data handling settings</summary>
  public enum NumericalFormat32Bit
  {
    SEND_MSW_THEN_LSW,
    SEND_LSW_THEN_MSW,
  }

  ///<summary>Specifies Ethernet/IP string length type</summary>
  public enum StringLengthType
  {
    LENGTH_16_BIT,
    LENGTH_32_BIT,
  }

  public class EIPSettings
  {
    private bool _SwapCharacterBytes = false;
    /// <summary>
    /// SEND_MSW_THEN_LSW is the enum's zero value, so this initializer is what gives the other word
    /// order as the default.
    /// </summary>
    private NumericalFormat32Bit _NumericalFormat32Bit = NumericalFormat32Bit.SEND_LSW_THEN_MSW;
    /// <summary>
    /// LENGTH_32_BIT has the value 1, so this default must be set here rather than left to the
    /// enum's zero value.
    /// </summary>
    private StringLengthType _StringLengthType = StringLengthType.LENGTH_32_BIT;

    public bool SwapCharacterBytes
    {
      get
      {
        return (_SwapCharacterBytes);
      }
      set
      {
        _SwapCharacterBytes = value;
      }
    }

    public NumericalFormat32Bit NumericalFormat32Bit
    {
      get
      {
        return (_NumericalFormat32Bit);
      }
      set
      {
        _NumericalFormat32Bit = value;
      }
    }

    public StringLengthType StringLengthType
    {
      get
      {
        return (_StringLengthType);
      }
      set
      {
        _StringLengthType = value;
      }
    }
  }
}
