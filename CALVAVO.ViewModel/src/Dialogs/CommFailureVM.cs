/*
 * Turns a ServiceCompletionInfo into rows of label and value for a dialog with an OK button. The
 * rows are the service type, the completion type, the controller's result code and, when there is
 * one, the exception message. The other two constructors only unwrap the completion info from a
 * service result or a progress event.
 */
using System.Collections.Generic;
using CALVAVO.Language;
using CALVAVO.ViewModel.Communication;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// Tells that a call or job on the controller failed: the step it failed on, how, and the
    /// controller's or the link's result.
    /// </summary>
    public class CommFailureVM : OkDialogBase
    {
        public CommFailureVM(ServiceCompletionInfo completionInfo)
        {
            CompletionInfo = completionInfo;
            // The completion type is shown by its ToString text, not through a language text key,
            // while the service type and the result code each go through their own TextVM factory.
            var items = new List<KVPInfo>
            {
                new KVPInfo(TextVM.FromTextKey(TextKey.COMMERROR_OPERATION), TextVM.FromServiceType(completionInfo.ServiceType), null),
                new KVPInfo(TextVM.FromTextKey(TextKey.COMMERROR_ERROR), new StringTextVM(completionInfo.CompletionType.ToString()), null),
                new KVPInfo(TextVM.FromTextKey(TextKey.COMMERROR_SUCCESSCODE), TextVM.FromGaldeNoResultCode(completionInfo.ResultCode), null)
            };
            // The exception row appears only when the completion info carries an exception, so the
            // dialog shows either three rows or four.
            if (completionInfo.Exception != null)
            {
                items.Add(new KVPInfo(TextVM.FromTextKey(TextKey.COMMERROR_EXCEPTION_MESSAGE), new StringTextVM(completionInfo.Exception.Message), null));
            }
            Items = items;
        }

        /// <summary>
        /// Both extra constructors delegate to the main one, so all three build the same rows.
        /// </summary>
        public CommFailureVM(ServiceResult result) : this(result.CompletionInfo)
        {
        }

        public CommFailureVM(CommProgressCompletedEventArgs e) : this(e.CompletionInfo)
        {
        }

        public ServiceCompletionInfo CompletionInfo { get; private set; }

        public IEnumerable<KVPInfo> Items { get; private set; }
    }
}
