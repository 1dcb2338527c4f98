namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// How a network link is opened. UnSecured is plain TCP. The TLS kinds use TLS: the Secured
    /// ones check the controller's certificate the normal way, the unSecured ones take any
    /// certificate. The Prefer kinds fall back to plain TCP when TLS cannot be opened.
    /// </summary>
    public enum TCPStreamType
    {
        UnSecured,
        TLS_Secured,
        TLS_unSecured,
        PreferTLS_Secured,
        PreferTLS_unSecured
    }
}
