namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// The link a GaldeNo client talks over: TCPClient is the network link, plain TCP or TLS.
    /// </summary>
    public enum ClientType
    {
        TCPClient,
        SerialPort
    }
}
