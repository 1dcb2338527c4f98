namespace CALVAVO.Device
{
  ///<summary>What a controller tells about a flex data block it sends, kept with the block read from it</summary>
  public class FlexBlockInfo
  {
  }
}
