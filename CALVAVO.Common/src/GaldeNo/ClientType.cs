namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// The link a GaldeNo client talks over. Ethernet is another name for TCPClient (the send
    /// dialogs use it): both name the network link, plain TCP or TLS.
    /// </summary>
    public enum ClientType
    {
        TCPClient,
        Ethernet = TCPClient,
        SerialPort
    }
}
