namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// The result code of a controller command, shown by its name. Its members come with the
    /// controller communication.
    /// </summary>
    public enum ResultCode
    {
    }
}
