namespace CALVAVO.Device
{
  ///<summary>Specifies a software version</summary>
  public class SoftwareVersion
  {
    ///<summary>Local data containing the major version portion of the software version</summary>
    private readonly byte _MajorVersion;

    ///<summary>Local data containing the minor version portion of the software version</summary>
    private readonly byte _MinorVersion;

    ///<summary>Local data containing the build code portion of the software version</summary>
    private readonly ushort _BuildCode;

    ///<summary>Constructor</summary>
    public SoftwareVersion(byte majorVersion, byte minorVersion, ushort buildCode) {
      _MajorVersion = majorVersion;
      _MinorVersion = minorVersion;
      _BuildCode = buildCode;
    }

    ///<summary>Returns the major version portion of the package</summary>
    public byte MajorVersion {
      get {
        return _MajorVersion;
      }
    }

    ///<summary>Returns the minor version portion of the package</summary>
    public byte MinorVersion {
      get {
        return _MinorVersion;
      }
    }

    ///<summary>Returns the build code portion of the package</summary>
    public ushort BuildCode {
      get {
        return _BuildCode;
      }
    }

    ///<summary>Returns the version information as a string</summary>
    public string AsText {
      get {

        // The parts are joined with dots and no padding, so 1, 2 and 30 give "1.2.30".
        return (_MajorVersion.ToString() + "." + _MinorVersion.ToString() + "." + _BuildCode.ToString());
      }
    }
  }
}
