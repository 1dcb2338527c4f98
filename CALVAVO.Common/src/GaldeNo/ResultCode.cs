namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// The result of a request to a controller, shown by its name. A controller's answer carries
    /// one of the members up to GeneralError (the values are the declaration order, see
    /// GaldeNoFrame); the last three are the client's own, when no usable answer came.
    /// </summary>
    public enum ResultCode : ushort
    {
        Success,
        PasswordIncorrect,
        AccessDenied,
        ConfigurationModeExpected,
        ConfigurationCrcMismatch,
        ConfigurationSizeMismatch,
        ConfigurationNotReadable,
        IllegalParameter,
        IllegalDataValue,
        UnknownService,
        NvmWriteFailed,
        GeneralError,
        Timeout,
        ConnectionAborted,
        FrameError
    }
}
