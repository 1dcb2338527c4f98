using System;
using System.IO;
using System.Xml.Serialization;

namespace CALVAVO.Common
{
  ///<summary>
  /// Settings of the program kept in an XML file in the user's application data folder: the analog
  /// input feature, and the session flags that SessionSettings reads at start. A missing or
  /// unreadable file gives all settings false.
  ///</summary>
  public class ApplicationSettings
  {
    ///<summary>Name of the settings file in the application data folder</summary>
    private const string FILE_NAME = "CALVAVOApplicationSettings.xml";

    ///<summary>The settings in use, loaded on first use</summary>
    private static ApplicationSettings _Instance;

    ///<summary>Returns the settings in use, loading them from the file the first time</summary>
    public static ApplicationSettings Instance {
      get {
        if (_Instance == null) {
          _Instance = Load();
        }
        return _Instance;
      }
    }

    ///<summary>True when the analog input feature is on</summary>
    public bool AnalogInputFeature { get; set; }

    ///<summary>Session flag: an XM card may be unlocked</summary>
    public bool CanXMPUnlock { get; set; }

    ///<summary>Session flag: raw XM card data is dumped</summary>
    public bool DumpRawXMP { get; set; }

    ///<summary>Session flag: live mode is logged</summary>
    public bool LiveModeLoggingEnabled { get; set; }

    ///<summary>Session flag: texts may be edited in place</summary>
    public bool EnableTextEditing { get; set; }

    ///<summary>Writes the settings in use to the file</summary>
    public static void SaveInstance() {
      Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
      using (FileStream stream = File.Create(FilePath)) {
        new XmlSerializer(typeof(ApplicationSettings)).Serialize(stream, Instance);
      }
    }

    ///<summary>Returns the path of the settings file</summary>
    private static string FilePath {
      get {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FILE_NAME);
      }
    }

    ///<summary>Reads the settings file; all false when it is missing or unreadable</summary>
    private static ApplicationSettings Load() {
      if (!File.Exists(FilePath)) {
        return new ApplicationSettings();
      }
      try {
        using (FileStream stream = File.OpenRead(FilePath)) {
          return (ApplicationSettings)new XmlSerializer(typeof(ApplicationSettings)).Deserialize(stream);
        }
      } catch (Exception ex) when (ex is InvalidOperationException || ex is IOException || ex is UnauthorizedAccessException) {
        return new ApplicationSettings();
      }
    }
  }
}
