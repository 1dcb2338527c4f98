using System;
using System.IO;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Communication
{
    /// <summary>
    /// One request to a controller, named by its ServiceType: it lays out the request's payload,
    /// sends it over a GaldeNo client and reads the answer into itself. The texts name a job's
    /// step by its service.
    /// </summary>
    public abstract class BaseService
    {
        protected BaseService(ServiceType serviceType)
        {
            ServiceType = serviceType;
        }

        public ServiceType ServiceType { get; private set; }

        /// <summary>The request's payload; empty unless the service sends data.</summary>
        protected virtual byte[] CreateRequest()
        {
            return new byte[0];
        }

        /// <summary>Reads a successful answer's payload; nothing to read unless the service returns data.</summary>
        protected virtual void ReadAnswer(GaldeNoReader reader)
        {
        }

        /// <summary>
        /// Sends the request and reads the answer. Throws ServiceFailureException when no usable
        /// answer comes (COMMUNICATION_FAILURE), when the controller answers with a failure
        /// (DEVICE_FAILURE), or when the answer's payload is too short (COMMUNICATION_FAILURE,
        /// FrameError).
        /// </summary>
        internal void Execute(GaldeNoClient client)
        {
            GaldeNoFrame answer;
            try
            {
                answer = client.Request(ServiceType, CreateRequest());
            }
            catch (GaldeNoException e)
            {
                throw new ServiceFailureException(new ServiceCompletionInfo(ServiceType, ServiceCompletionType.COMMUNICATION_FAILURE, e.Result, e));
            }

            if (answer.Result != ResultCode.Success)
            {
                throw new ServiceFailureException(new ServiceCompletionInfo(ServiceType, ServiceCompletionType.DEVICE_FAILURE, answer.Result));
            }

            try
            {
                ReadAnswer(new GaldeNoReader(answer.Payload));
            }
            catch (EndOfStreamException e)
            {
                throw new ServiceFailureException(new ServiceCompletionInfo(ServiceType, ServiceCompletionType.COMMUNICATION_FAILURE, ResultCode.FrameError, e));
            }
        }
    }

    /// <summary>
    /// A job that brings its own display text instead of the text of its ServiceType.
    /// </summary>
    public abstract class NamedService : BaseService
    {
        protected NamedService(ServiceType serviceType, TextVM displayText) : base(serviceType)
        {
            DisplayText = displayText;
        }

        public TextVM DisplayText { get; private set; }
    }
}
