using System;

namespace CALVAVO.Device
{
  ///<summary>Defines base user information</summary>
  public class BaseUserAttributes
  {
    ///<summary>Local data containing password</summary>
    private Password _Password = new Password();

    ///<summary>Default constructor</summary>
    protected BaseUserAttributes() {
    }

    ///<summary>Returns the password</summary>
    public Password Password {
      get {
        return _Password;
      }
    }

    ///<summary>Converts a boolean value to a byte</summary>
    public static byte BooleanToByte(bool booleanValue) {
      return Convert.ToByte(booleanValue ? 1 : 0);
    }

    ///<summary>Converts a byte value to a boolean</summary>
    public static bool ByteToBoolean(byte byteValue) {
      // Only 1 maps to true; 0, 2 and every other value give false.
      if (byteValue == 1) {
        return true;
      }

      return false;
    }
  }

  ///<summary>Defines the master user attributes</summary>
  public class MasterUserAttributes : BaseUserAttributes
  {
    ///<summary>Local data containing the require password to view configuration permission</summary>
    private bool _RequirePasswordToViewConfiguration;

    ///<summary>Default constructor</summary>
    public MasterUserAttributes() {
    }

    ///<summary>Returns or assigns the require password to view configuration permission</summary>
    public bool RequirePasswordToViewConfiguration {
      get {
        return _RequirePasswordToViewConfiguration;
      }
      set {
        _RequirePasswordToViewConfiguration = value;
      }
    }
  }

  ///<summary>Defines a user's attributes</summary>
  public class UserAttributes : BaseUserAttributes
  {
    ///<summary>Local data containing the allow change network settings permission</summary>
    private bool _AllowChangeNetworkSettings;

    ///<summary>Local data containing the allow change configuration permission</summary>
    private bool _AllowChangeConfiguration;

    ///<summary>Local data containing the allow configuration viewing permission</summary>
    private bool _AllowViewConfiguration;

    ///<summary>Default constructor</summary>
    public UserAttributes() {
    }

    ///<summary>Returns or assigns the allow change network settings permission</summary>
    public bool AllowChangeNetworkSettings {
      get {
        return _AllowChangeNetworkSettings;
      }
      set {
        _AllowChangeNetworkSettings = value;
      }
    }

    ///<summary>Returns or assigns the allow change configuration permission</summary>
    public bool AllowChangeConfiguration {
      get {
        return _AllowChangeConfiguration;
      }
      set {
        _AllowChangeConfiguration = value;

        // A user given change permission must also be allowed to view the configuration
        if (_AllowChangeConfiguration) {
          _AllowViewConfiguration = true;
        }
      }
    }

    ///<summary>Returns or assigns the allow view of configuration permission</summary>
    public bool AllowViewConfiguration {
      get {
        return _AllowViewConfiguration;
      }
      set {
        // Clearing view permission is not blocked while change permission is still set, so the two
        // can disagree when set in that order.
        _AllowViewConfiguration = value;
      }
    }
  }
}
