/*
 * Holds the Modbus counterparts of two Ethernet/IP options, reusing the NumericalFormat32Bit enum
 * declared with EIPSettings. It has the same defaults, unswapped bytes and SEND_LSW_THEN_MSW, and
 * has no string length option.
 */
using CALVAVO.Networking;
using CALVAVO.Device;

namespace CALVAVO.IndustrialEthernet
{
  public class ModbusSettings
  {
    private bool _SwapCharacterBytes = false;
    private NumericalFormat32Bit _NumericalFormat32Bit = NumericalFormat32Bit.SEND_LSW_THEN_MSW;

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
  }
}
