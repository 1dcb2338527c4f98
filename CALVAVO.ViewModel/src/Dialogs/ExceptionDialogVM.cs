using System;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// Reports an exception: a text for the user, and, as chosen by the caller, the exception's
    /// own message and its details. An expected failure, such as a configuration that cannot be
    /// turned into a binary, shows its message (an error code) without details; an unhandled
    /// exception shows its details (type, message, stack trace) for support.
    /// </summary>
    public class ExceptionDialogVM : OkDialogBase
    {
        public ExceptionDialogVM(Exception exception, TextVM messageText, bool showExceptionMessage, bool showDetails, bool showErrorIcon = true)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            Exception = exception;
            MessageText = messageText;
            ShowExceptionMessage = showExceptionMessage;
            ShowDetails = showDetails;
            ShowErrorIcon = showErrorIcon;
        }

        public Exception Exception { get; private set; }

        /// <summary>
        /// What the user is told happened.
        /// </summary>
        public TextVM MessageText { get; private set; }

        public bool ShowExceptionMessage { get; private set; }

        public bool ShowDetails { get; private set; }

        public bool ShowErrorIcon { get; private set; }

        /// <summary>
        /// The exception's message; empty when it is not to be shown.
        /// </summary>
        public string ExceptionMessage
        {
            get { return ShowExceptionMessage ? Exception.Message : string.Empty; }
        }

        /// <summary>
        /// The exception's type, message and stack trace, inner exceptions included; empty when
        /// they are not to be shown.
        /// </summary>
        public string Details
        {
            get { return ShowDetails ? Exception.ToString() : string.Empty; }
        }
    }
}
