namespace CALVAVO.Device
{
  ///<summary>Encapsulates information around a module</summary>
  public class ModuleInformation
  {
    ///<summary>Local data containing the module index for this instantiation of the module</summary>
    private readonly byte _ModuleIndex;

    ///<summary>Local data containing the module descriptor for this module</summary>
    private readonly ModuleDescriptor _ModuleDescriptor;

    ///<summary>Local data containing the micro A version</summary>
    private readonly SoftwareVersion _MicroAVersion;

    ///<summary>Local data containing the micro B version</summary>
    private readonly SoftwareVersion _MicroBVersion;

    ///<summary>Local data containing the module master id</summary>
    private readonly ushort _MasterID;

    ///<summary>Local data containing the module format id</summary>
    private readonly ushort _FormatID;

    ///<summary>Local data containing the module minimum format id</summary>
    private readonly ushort _MinimumFormatID;

    ///<summary>Local data containing the module maximum format id</summary>
    private readonly ushort _MaximumFormatID;

    ///<summary>Local data containing the module protocol id</summary>
    private readonly uint _ProtocolID;

    ///<summary>Default constructor</summary>
    public ModuleInformation() {
      _ModuleIndex = 0;
      // The default takes descriptor ID 1, the CALVAVO-2 entry, and sets every ID and version to
      // zero.
      _ModuleDescriptor = ModuleDescriptor.LookupDescriptor(1);
      _MasterID = 0;
      _FormatID = 0;
      _MinimumFormatID = 0;
      _MaximumFormatID = 0;
      _ProtocolID = 0;
      _MicroAVersion = new SoftwareVersion(0, 0, 0);
      _MicroBVersion = new SoftwareVersion(0, 0, 0);
    }

    ///<summary>Constructor - supports multi-id module (Not a network module)</summary>
    public ModuleInformation(byte moduleIndex,
                             ModuleDescriptor moduleDescriptor,
                             ushort masterID,
                             ushort formatID,
                             ushort minimumFormatID,
                             ushort maximumFormatID,
                             uint protocolID,
                             byte microAMajorVersion,
                             byte microAMinorVersion,
                             ushort microABuildNumber,
                             byte microBMajorVersion,
                             byte microBMinorVersion,
                             ushort microBBuildNumber) {

      _ModuleIndex = moduleIndex;
      // The descriptor is stored unchecked and can be null when it came from a failed lookup.
      _ModuleDescriptor = moduleDescriptor;
      _MasterID = masterID;
      _FormatID = formatID;
      // The minimum and maximum format IDs are stored as given, with no check that the minimum is
      // not above the maximum or that the format ID lies between them.
      _MinimumFormatID = minimumFormatID;
      _MaximumFormatID = maximumFormatID;
      _ProtocolID = protocolID;

      _MicroAVersion = new SoftwareVersion(microAMajorVersion, microAMinorVersion, microABuildNumber);
      _MicroBVersion = new SoftwareVersion(microBMajorVersion, microBMinorVersion, microBBuildNumber);
    }

    ///<summary>Constructor - supports single id module (a network module or non-configurable module)</summary>
    public ModuleInformation(byte moduleIndex,
                             ModuleDescriptor moduleDescriptor,
                             ushort formatID,
                             byte microAMajorVersion,
                             byte microAMinorVersion,
                             ushort microABuildNumber,
                             byte microBMajorVersion,
                             byte microBMinorVersion,
                             ushort microBBuildNumber) {

      _ModuleIndex = moduleIndex;
      _ModuleDescriptor = moduleDescriptor;
      // A single-ID module has no master or protocol ID, so both are zero.
      _MasterID = 0;
      _FormatID = formatID;
      // Both bounds equal the format ID, so the supported range is that one value; format 3 gives
      // a range of 3 to 3.
      _MinimumFormatID = formatID;
      _MaximumFormatID = formatID;
      _ProtocolID = 0;

      _MicroAVersion = new SoftwareVersion(microAMajorVersion, microAMinorVersion, microABuildNumber);
      _MicroBVersion = new SoftwareVersion(microBMajorVersion, microBMinorVersion, microBBuildNumber);
    }

    ///<summary>Returns index of module</summary>
    public byte ModuleIndex {
      get {
        return _ModuleIndex;
      }
    }

    ///<summary>Returns the module descriptor associated with the module</summary>
    public ModuleDescriptor ModuleDescriptor {
      get {
        return _ModuleDescriptor;
      }
    }

    ///<summary>Returns the master id of the module</summary>
    public ushort MasterID {
      get {
        return _MasterID;
      }
    }

    ///<summary>Returns the format id of the module</summary>
    public ushort FormatID {
      get {
        return _FormatID;
      }
    }

    ///<summary>Returns the minimum format id the module supports</summary>
    public ushort MinimumFormatID {
      get {
        return _MinimumFormatID;
      }
    }

    ///<summary>Returns the maximum format id the module supports</summary>
    public ushort MaximumFormatID {
      get {
        return _MaximumFormatID;
      }
    }

    ///<summary>Returns the protocol id of the module</summary>
    public uint ProtocolID {
      get {
        return _ProtocolID;
      }
    }

    ///<summary>Returns the micro A software version of the module</summary>
    public SoftwareVersion MicroAVersion {
      get {
        return _MicroAVersion;
      }
    }

    ///<summary>Returns the micro B software version of the module</summary>
    public SoftwareVersion MicroBVersion {
      get {
        return _MicroBVersion;
      }
    }
  }
}
