namespace CALVAVO.Common
{
  ///<summary>
  /// Builds a hash code from several values: start with Start, add each value with Hash, and use
  /// the result as an int.
  ///</summary>
  public struct HashHelper
  {
    ///<summary>The hash so far</summary>
    private readonly int _Value;

    ///<summary>Constructor with the hash so far</summary>
    private HashHelper(int value) {
      _Value = value;
    }

    ///<summary>Returns the hash before any value is added</summary>
    public static HashHelper Start {
      get {
        return new HashHelper(17);
      }
    }

    ///<summary>Returns the hash with the value's hash code added; null counts as 0</summary>
    public HashHelper Hash(object value) {
      unchecked {
        return new HashHelper((_Value * 31) + ((value == null) ? 0 : value.GetHashCode()));
      }
    }

    ///<summary>Returns the hash</summary>
    public static implicit operator int(HashHelper hash) {
      return hash._Value;
    }
  }
}
