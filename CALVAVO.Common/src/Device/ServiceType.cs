namespace CALVAVO.Device
{
    /// <summary>
    /// The jobs the program runs against a controller, one per service; a progress report names
    /// the job it reports on. The names follow the SERVICETYPE_ texts, plus the two steps the send
    /// flows watch for: CommandMonitorModeResume (monitor mode resumed after the network settings
    /// were sent) and DISPLAY_THE_ANIMATION (the controller shows the new configuration).
    /// SERVICE_UNKNOWN (0) is a job not yet named. The XM_ members are the XM card programmer's.
    /// The values are the declaration order and go on the wire (GaldeNo.GaldeNoFrame), so new
    /// members go at the end.
    /// </summary>
    public enum ServiceType
    {
        SERVICE_UNKNOWN,
        CONFIGURATION_CONFIRM,
        CONFIGURATION_CRC_READ,
        CONFIGURATION_FROM_CONTROLLER,
        CONFIGURATION_MODE_ENTER,
        CONFIGURATION_MODE_EXIT,
        CONFIGURATION_RULE_CHECKS,
        CONFIGURATION_TO_CONTROLLER,
        CONTROLLER_STATUS_READ,
        FAULT_LOG_CLEAR,
        FAULT_LOG_READ,
        FIRMWARE_UPDATE,
        FIRMWARE_UPDATE_COMPATIBILITY_CHECK,
        FLASH_CONTROLLER_LED,
        LISTENER_SERIAL_PORT,
        LIVE_MODE,
        MAC_ADDRESS_READ,
        MODEL_INFORMATION_READ,
        NETWORK_LOGIN,
        NETWORK_SETTINGS_READ,
        NETWORK_SETTINGS_WRITE,
        PASSWORD_SETTINGS_READ,
        PASSWORD_SETTINGS_WRITE,
        PROTOCOL_ID_READ,
        READ_CONTROLLER_NAME,
        READ_CONTROLLER_STATUS,
        READ_FLEX_BLOCK,
        READ_SERIAL_NUMBER,
        SIMULATION_MODE,
        SYSTEM_RESET,
        USER_CONFIRM,
        USER_CONFIRM_ENTER_CONFIG,
        WRITE_CONTROLLER_NAME,
        WRITE_FLEX_BLOCK,
        CommandMonitorModeResume,
        DISPLAY_THE_ANIMATION,
        CONFIGURATION_LOG_READ,
        XM_STATUS_READ,
        XM_MEMORY_READ,
        XM_MEMORY_WRITE,
        XM_LOCK_WRITE
    }
}
