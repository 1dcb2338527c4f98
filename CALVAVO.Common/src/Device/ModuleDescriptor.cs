using System.Collections.Generic;

namespace CALVAVO.Device
{
  ///<summary>Specifies available module types</summary>
  public enum ModuleType
  {
    SC26SI,
    SC26SI_D,
    SC26SI_E,
    SC26SI_DE,
    SC26SI_P,
    SC26SI_DP,
    SC26SI_R,
    SC26SI_RD,
    SC26SI_RE,
    SC26SI_RED,
    SC26SI_RP,
    SC26SI_RDP,
    XS26SI,
    XS26SI_D,
    XS26SI_E,
    XS26SI_DE,
    XS26SI_P,
    XS26SI_DP,
    XS8NSI,
    XS8SI,
    XS16SI,
    XS2SSO,
    XS4SSO,
    XS1RSO,
    XS2RSO,
    // The names below are the ones the program uses; where a module above is meant, the name
    // has its value (the text IDs give "CALVAVO-2" for SC26_2 and "SC26-2" for SC26_2_SG04).
    SC26_2 = XS26SI,
    SC26_2d = XS26SI_D,
    SC26_2e = XS26SI_E,
    SC26_2de = XS26SI_DE,
    SC26_2_SG04 = SC26SI,
    SC26_2d_SG04 = SC26SI_D,
    SC26_2e_SG04 = SC26SI_E,
    SC26_2de_SG04 = SC26SI_DE,
    XS8ni = XS8NSI,
    XS8si = XS8SI,
    XS16si = XS16SI,
    XS2so = XS2SSO,
    XS4so = XS4SSO,
    XS1ro = XS1RSO,
    XS2ro = XS2RSO,
    SC26_2evm_SG04 = XS2RSO + 1,
    SC26_2ISDd,
    CALVAVO_ISD,
    CALVAVO_EDM4C_M,
    SC10_2ro,
    SC10_2roe,
    SCeCAT,
    XSEcat,
    XS4ro,
    XC26_8di,
    RC26_2,
    RC26_2d,
    RC26_2e,
    RC26_2de,
    RS26_2,
    RS26_2d,
    RS26_2e,
    RS26_2de,
    RS26_2evm,
    RS26_isdd,
    X2one,
    X2pure,
    X2relay
  }

  ///<summary>Encapsulates module descriptor information</summary>
  public class ModuleDescriptor
  {
    ///<summary>Table containing all module descriptors and their characteristics</summary>
    private static readonly List<ModuleDescriptor> _ModuleDescriptors;

    ///<summary>Local value containing module type</summary>
    private readonly ModuleType _ModuleType;

    ///<summary>Local value containing module numeric id</summary>
    private readonly byte _NumericID;

    ///<summary>Local value containing module text id</summary>
    private readonly string _TextID;

    ///<summary>Local value containing module has ethernet capability</summary>
    private readonly bool _HasEthernet;

    ///<summary>Local value containing module has display capability</summary>
    private readonly bool _HasDisplay;

    ///<summary>Static defines</summary>
    static ModuleDescriptor() {

      // Numeric IDs run 1 to 25 with no gaps and must stay unique, because a lookup returns the
      // first match. The table order does not follow the ModuleType enum order, so the numeric ID
      // is not the enum value.
      _ModuleDescriptors = new List<ModuleDescriptor>();

      _ModuleDescriptors.Add(new ModuleDescriptor(01, ModuleType.XS26SI,      "CALVAVO-2"));
      // The last two arguments are Ethernet then display; entries that leave them out have neither
      // capability.
      _ModuleDescriptors.Add(new ModuleDescriptor(02, ModuleType.XS26SI_D,    "CALVAVO-2d",   false, true));
      _ModuleDescriptors.Add(new ModuleDescriptor(03, ModuleType.XS26SI_E,    "CALVAVO-2e",   true,  false));
      _ModuleDescriptors.Add(new ModuleDescriptor(04, ModuleType.XS26SI_DE,   "CALVAVO-2de",  true,  true));
      _ModuleDescriptors.Add(new ModuleDescriptor(05, ModuleType.XS26SI_P,    "CALVAVO-2p"));
      _ModuleDescriptors.Add(new ModuleDescriptor(06, ModuleType.XS26SI_DP,   "CALVAVO-2dp",  false, true));
      _ModuleDescriptors.Add(new ModuleDescriptor(07, ModuleType.SC26SI,      "SC26-2"));
      _ModuleDescriptors.Add(new ModuleDescriptor(08, ModuleType.SC26SI_D,    "SC26-2d",   false, true));
      _ModuleDescriptors.Add(new ModuleDescriptor(09, ModuleType.SC26SI_E,    "SC26-2e",   true,  false));
      _ModuleDescriptors.Add(new ModuleDescriptor(10, ModuleType.SC26SI_DE,   "SC26-2de",  true,  true));
      _ModuleDescriptors.Add(new ModuleDescriptor(11, ModuleType.SC26SI_P,    "SC26-2p"));
      _ModuleDescriptors.Add(new ModuleDescriptor(12, ModuleType.SC26SI_DP,   "SC26-2dp",  false, true));
      _ModuleDescriptors.Add(new ModuleDescriptor(13, ModuleType.SC26SI_R,    "SC26-2r"));
      _ModuleDescriptors.Add(new ModuleDescriptor(14, ModuleType.SC26SI_RD,   "SC26-2rd",  false, true));
      _ModuleDescriptors.Add(new ModuleDescriptor(15, ModuleType.SC26SI_RE,   "SC26-2re",  true,  false));
      _ModuleDescriptors.Add(new ModuleDescriptor(16, ModuleType.SC26SI_RED,  "SC26-2red", true,  true));
      _ModuleDescriptors.Add(new ModuleDescriptor(17, ModuleType.SC26SI_RP,   "SC26-2rp"));
      _ModuleDescriptors.Add(new ModuleDescriptor(18, ModuleType.SC26SI_RDP,  "SC26-2rdp", false, true));
      _ModuleDescriptors.Add(new ModuleDescriptor(19, ModuleType.XS8NSI,      "XS8ni"));
      _ModuleDescriptors.Add(new ModuleDescriptor(20, ModuleType.XS8SI,       "XS8si"));
      _ModuleDescriptors.Add(new ModuleDescriptor(21, ModuleType.XS16SI,      "XS16si"));
      _ModuleDescriptors.Add(new ModuleDescriptor(22, ModuleType.XS2SSO,      "XS2so"));
      // IDs 22 to 25 give XS2SSO, XS1RSO, XS2RSO, then XS4SSO, which differs from the enum order.
      _ModuleDescriptors.Add(new ModuleDescriptor(23, ModuleType.XS1RSO,      "XS1ro"));
      _ModuleDescriptors.Add(new ModuleDescriptor(24, ModuleType.XS2RSO,      "XS2ro"));
      _ModuleDescriptors.Add(new ModuleDescriptor(25, ModuleType.XS4SSO,      "XS4so"));
    }

    ///<summary>Constructor</summary>
    private ModuleDescriptor(byte numericID, ModuleType moduleType, string textID, bool hasEthernet = false, bool hasDisplay = false) {
      _ModuleType = moduleType;
      _NumericID = numericID;
      _TextID = textID;
      _HasEthernet = hasEthernet;
      _HasDisplay = hasDisplay;
    }

    ///<summary>Looks up or returns the descriptor with the supplied ID information</summary>
    public static ModuleDescriptor LookupDescriptor(byte numericID) {
      // A linear search over 25 entries; it returns null for 0 or any ID above 25, so callers must
      // check the result.
      foreach (ModuleDescriptor moduleDescriptor in _ModuleDescriptors) {
        if (moduleDescriptor.NumericID == numericID) {
          return moduleDescriptor;
        }
      }

      return null;
    }

    ///<summary>Returns the numeric id of the module</summary>
    public byte NumericID {
      get {
        return _NumericID;
      }
    }

    ///<summary>Returns the module type of the object</summary>
    public ModuleType ModuleType {
      get {
        return _ModuleType;
      }
    }

    ///<summary>Returns the text identifier of the module</summary>
    public string TextID {
      get {
        return _TextID;
      }
    }

    ///<summary>Returns indication of whether or not the module has Ethernet capability</summary>
    public bool HasEthernet {
      get {
        return _HasEthernet;
      }
    }

    ///<summary>Returns indication of whether or not the module has a display</summary>
    public bool HasDisplay {
      get {
        return _HasDisplay;
      }
    }
  }
}
