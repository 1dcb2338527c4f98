using System;

namespace CALVAVO.GaldeNo
{
    /// <summary>Carries the result that ended a request, e.g. with GaldeNoClient.ConnectionAborted.</summary>
    public class ResultEventArgs : EventArgs
    {
        public ResultEventArgs(ResultCode result)
        {
            Result = result;
        }

        public ResultCode Result { get; private set; }
    }
}
