namespace CALVAVO.Common
{
  ///<summary>
  /// Flags for this run of the program, read once at start from the settings file that
  /// ApplicationSettings keeps. All are false unless that file turns them on.
  ///</summary>
  public static class SessionSettings
  {
    ///<summary>True when an XM card may be unlocked</summary>
    public static bool CanXMPUnlock { get; } = ApplicationSettings.Instance.CanXMPUnlock;

    ///<summary>True when raw XM card data is dumped</summary>
    public static bool DumpRawXMP { get; } = ApplicationSettings.Instance.DumpRawXMP;

    ///<summary>True when live mode is logged</summary>
    public static bool LiveModeLoggingEnabled { get; } = ApplicationSettings.Instance.LiveModeLoggingEnabled;

    ///<summary>True when texts may be edited in place</summary>
    public static bool EnableTextEditing { get; } = ApplicationSettings.Instance.EnableTextEditing;
  }
}
