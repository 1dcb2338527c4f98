namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// The operating mode a controller reports while it is monitored. The names follow the
    /// CONTROLMODETYPE_ texts. The values are the declaration order and go on the wire as one byte
    /// (the controller status answer and live mode's state frames), so new members go at the end.
    /// UNKNOWN (0) is the mode before anything was read.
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
