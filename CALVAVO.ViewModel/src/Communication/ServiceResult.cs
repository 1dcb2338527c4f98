using System;
using CALVAVO.Device;
using CALVAVO.GaldeNo;

namespace CALVAVO.ViewModel.Communication
{
    /// <summary>
    /// How a controller job, or one step of it, ended: Completed; COMMUNICATION_FAILURE when no
    /// usable answer came (time-out, broken link, damaged frame); DEVICE_FAILURE when the
    /// controller answered with a failure (a wrong password, a refused write); EXCEPTION when the
    /// program itself failed on the way (an answer it could not use).
    /// </summary>
    public enum ServiceCompletionType
    {
        Completed,
        COMMUNICATION_FAILURE,
        DEVICE_FAILURE,
        EXCEPTION
    }

    /// <summary>
    /// The step a job or call ended on and how: its ServiceType, the completion type, the
    /// controller's or the link's ResultCode, and the exception behind an EXCEPTION or
    /// COMMUNICATION_FAILURE.
    /// </summary>
    public class ServiceCompletionInfo
    {
        public ServiceCompletionInfo(ServiceType serviceType, ServiceCompletionType completionType, ResultCode resultCode, Exception exception = null)
        {
            ServiceType = serviceType;
            CompletionType = completionType;
            ResultCode = resultCode;
            Exception = exception;
        }

        public ServiceType ServiceType { get; private set; }

        public ServiceCompletionType CompletionType { get; private set; }

        public ResultCode ResultCode { get; private set; }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// Thrown inside the controller calls when a step fails; it carries how. The calls turn it
    /// into a failed ServiceResult, the jobs into a failed completion.
    /// </summary>
    public class ServiceFailureException : Exception
    {
        public ServiceFailureException(ServiceCompletionInfo info)
            : base(info.ServiceType + ": " + info.CompletionType + " (" + info.ResultCode + ")", info.Exception)
        {
            Info = info;
        }

        public ServiceCompletionInfo Info { get; private set; }
    }

    /// <summary>
    /// The outcome of a call to a controller, whatever it returns; CommFailureVM shows a failed one
    /// from CompletionInfo.
    /// </summary>
    public abstract class ServiceResult
    {
        protected ServiceResult(ServiceCompletionInfo completionInfo)
        {
            CompletionInfo = completionInfo;
        }

        public bool Success
        {
            get { return CompletionInfo.CompletionType == ServiceCompletionType.Completed; }
        }

        public ServiceCompletionInfo CompletionInfo { get; private set; }

        public ResultCode ResultCode
        {
            get { return CompletionInfo.ResultCode; }
        }
    }

    /// <summary>
    /// The outcome of a call to a controller with what it returned; ReturnValue is the type's
    /// default (null for classes) when the call failed.
    /// </summary>
    public class ServiceResult<T> : ServiceResult
    {
        public ServiceResult(T returnValue, ServiceCompletionInfo completionInfo) : base(completionInfo)
        {
            ReturnValue = returnValue;
        }

        public T ReturnValue { get; private set; }

        public static ServiceResult<T> Succeeded(ServiceType serviceType, T returnValue)
        {
            return new ServiceResult<T>(returnValue, new ServiceCompletionInfo(serviceType, ServiceCompletionType.Completed, ResultCode.Success));
        }

        public static ServiceResult<T> Failed(ServiceCompletionInfo completionInfo)
        {
            return new ServiceResult<T>(default(T), completionInfo);
        }
    }
}
