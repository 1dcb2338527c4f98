using System;

namespace CALVAVO.Device
{
  ///<summary>
  /// The controller's first flex data block, which holds its network password settings. Its
  /// first byte tells whether the user has set a network password of their own.
  ///</summary>
  public class FlexBlock1
  {
    ///<summary>Size of the block in bytes</summary>
    public const int FLEX_BLOCK_1_SIZE = 64;

    ///<summary>First-byte value of a block whose network password the user has set</summary>
    private const byte NETWORK_PASSWORD_SET = 1;

    ///<summary>Local copy of the block's bytes</summary>
    private readonly byte[] _Block1Buffer = new byte[FLEX_BLOCK_1_SIZE];

    ///<summary>Whether the parsed block holds a network password of the user's own</summary>
    private bool _NetworkPasswordSecured;

    ///<summary>What the controller told about the block when it was read</summary>
    private FlexBlockInfo _BlockInfo;

    ///<summary>Returns the block's bytes</summary>
    public byte[] Block1Buffer {
      get {
        return _Block1Buffer;
      }
    }

    ///<summary>Takes the first size bytes of the buffer as the block; the rest of the block is cleared</summary>
    public void SetBlock1Buffer(byte[] buffer, uint size) {
      if (buffer == null) {
        throw (new ArgumentNullException("buffer"));
      }
      if (size > FLEX_BLOCK_1_SIZE || size > buffer.Length) {
        throw (new ArgumentOutOfRangeException("size"));
      }
      Array.Clear(_Block1Buffer, 0, FLEX_BLOCK_1_SIZE);
      Array.Copy(buffer, _Block1Buffer, size);
    }

    ///<summary>Reads the settings from the block's bytes</summary>
    public void ParseBuffer() {
      _NetworkPasswordSecured = _Block1Buffer[0] == NETWORK_PASSWORD_SET;
    }

    ///<summary>Keeps the block's FlexBlockInfo with the block read from it</summary>
    public void SetBlockInfo(FlexBlockInfo blockInfo) {
      _BlockInfo = blockInfo;
    }

    ///<summary>Indicates if the user has set a network password of their own</summary>
    public bool IsNetworkPasswordSettingsSecured() {
      return _NetworkPasswordSecured;
    }
  }
}
