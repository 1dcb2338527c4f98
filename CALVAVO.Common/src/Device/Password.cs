using System;

namespace CALVAVO.Device
{
  ///<summary>Defines the password</summary>
  public class Password
  {
    ///<summary>Specifies size of password in bytes</summary>
    public static readonly uint PASSWORD_SIZE_BYTES = 4;

    ///<summary>Password bytes</summary>
    private byte[] _PasswordBytes = new byte[PASSWORD_SIZE_BYTES];

    ///<summary>Indication of corporate password (marked by a trailing '*')</summary>
    private bool _IsCorporatePassword;

    ///<summary>Default constructor</summary>
    public Password() {
      for (uint index = 0; index < PASSWORD_SIZE_BYTES; index++) {
        // The default password is four '0' characters, "0000", and is not corporate.
        _PasswordBytes[index] = Convert.ToByte('0');
      }
    }

    ///<summary>Initial value constructor</summary>
    public Password(string initialValue) {
      this.Value = initialValue;
    }

    ///<summary>Returns or assigns the value of the password - may throw an exception</summary>
    public string Value {
      get {
        string returnString = "";

        for (uint index = 0; index < PASSWORD_SIZE_BYTES; index++) {
          // Each byte maps back to one character, and a corporate password gets its '*' appended,
          // so the result is 4 or 5 characters long.
          returnString += Convert.ToChar(_PasswordBytes[index]);
        }

        if (this.IsCorporatePassword) {
          returnString += '*';
        }

        return (returnString);
      }
      set {
        if (value == null) {
          throw (new ArgumentNullException("value"));
        }

        // Accepts only 4 or 5 characters; "abc" and "abcdef" both throw before anything changes.
        if (value.Length < PASSWORD_SIZE_BYTES || value.Length > (PASSWORD_SIZE_BYTES + 1)) {
          throw (new ArgumentOutOfRangeException("value.Length"));
        }

        _IsCorporatePassword = false;

        for (uint index = 0; index < PASSWORD_SIZE_BYTES; index++) {
          // Convert.ToByte throws for a character above 255, after earlier bytes have been
          // written.
          _PasswordBytes[index] = Convert.ToByte(value[(int)index]);
        }

        // A fifth character other than '*' is accepted and dropped, so "abcdx" stores "abcd" and
        // is not corporate.
        if (value.Length == (PASSWORD_SIZE_BYTES + 1)
        && value[Convert.ToInt32(PASSWORD_SIZE_BYTES)] == '*') {
          _IsCorporatePassword = true;
        }
      }
    }

    ///<summary>Returns the byte array of the password</summary>
    public byte[] PasswordBytes {
      get {
        return _PasswordBytes;
      }
    }

    ///<summary>Returns indication if corporate password</summary>
    public bool IsCorporatePassword {
      get {
        return _IsCorporatePassword;
      }
    }
  }
}
