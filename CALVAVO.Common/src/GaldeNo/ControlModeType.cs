namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// The operating mode a controller reports while it is monitored. The names follow the
    /// CONTROLMODETYPE_ texts; the values are the program's own, not the controller's codes, so a
    /// reader of the controller's answer maps its code to a member. UNKNOWN (0) is the mode before
    /// anything was read.
    /// </summary>
    public enum ControlModeType
    {
        UNKNOWN,
        INITIALIZING,
        NORMAL,
        NORMAL_POWER_UP_AUTOMATIC,
        WAITING_FOR_RESET,
        SYSTEM_LOCKOUT,
        CONFIGURATION_MODE_ENTERING,
        CONFIGURATION_MODE,
        CONFIGURATION_MODE_EXITING
    }
}
