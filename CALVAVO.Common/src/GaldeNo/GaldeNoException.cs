using System;
using System.IO;

namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// A request got no usable answer: the link timed out, broke or carried a damaged frame.
    /// Result says which (Timeout, ConnectionAborted or FrameError).
    /// </summary>
    public class GaldeNoException : IOException
    {
        public GaldeNoException(ResultCode result, string message, Exception innerException)
            : base(message, innerException)
        {
            Result = result;
        }

        public ResultCode Result { get; private set; }
    }
}
