using System;
using System.Windows.Input;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Messages;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// The base of the dialogs shown over the main window. A dialog is shown by sending it in a
    /// ShowDialogMessage (Show, ViewModelBase.ShowDialog); RootVM keeps it on its dialog stack
    /// until it closes.
    /// </summary>
    public abstract class DialogBase : ViewModelBase
    {
        private ICommand _cancelCloseCommand;

        /// <summary>
        /// Raised by Close; RootVM takes the dialog off its dialog stack, and the dialog's owner
        /// reads the outcome (Continue and the dialog's own members).
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// True when the user chose to go on; set by dialogs that ask, false otherwise.
        /// </summary>
        public bool Continue { get; protected set; }

        /// <summary>
        /// Closes the dialog without going on. The base closes it; a dialog that has more to
        /// undo or stop on cancel overrides this.
        /// </summary>
        public virtual ICommand CancelCloseCommand
        {
            get
            {
                if (_cancelCloseCommand == null)
                {
                    _cancelCloseCommand = new StandardCommand(Close);
                }

                return _cancelCloseCommand;
            }
        }

        /// <summary>
        /// Puts the dialog on the dialog stack of the RootVM that shares its messenger.
        /// </summary>
        public void Show()
        {
            ShowDialog(this);
        }

        /// <summary>
        /// Closes the dialog by raising RequestClose; closing twice raises it twice.
        /// </summary>
        public void Close()
        {
            var handler = RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
