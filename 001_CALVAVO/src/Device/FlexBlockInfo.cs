namespace CALVAVO.Device
{
  ///<summary>What a controller tells about a flex data block it sends: its number, size and CRC-32</summary>
  public class FlexBlockInfo
  {
    public FlexBlockInfo(byte blockNumber, ushort size, uint crc) {
      BlockNumber = blockNumber;
      Size = size;
      CRC = crc;
    }

    public byte BlockNumber { get; private set; }

    public ushort Size { get; private set; }

    public uint CRC { get; private set; }
  }
}
