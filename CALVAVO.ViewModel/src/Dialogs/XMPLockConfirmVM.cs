/*
 * Confirmation dialog shown before the XM card is locked. Its single command closes the dialog and
 * then calls the action given to the constructor, which does the lock.
 */
using System;
using CALVAVO.Language;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// Before the XM card is locked: Continue runs the lock (XMPLockConfirmView).
    /// </summary>
    public class XMPLockConfirmVM : DialogBase
    {
        private readonly Action _onConfirm;
        private StandardCommand _continueCommand;

        public XMPLockConfirmVM(Action onConfirm)
        {
            _onConfirm = onConfirm;
        }

        public StandardCommand ContinueCommand
        {
            get
            {
                if (_continueCommand == null)
                {
                    // Made once, on first read. Continue is set and the dialog is closed before
                    // _onConfirm runs, so the lock happens after the dialog is gone.
                    _continueCommand = new StandardCommand(() =>
                    {
                        Continue = true;
                        Close();
                        _onConfirm();
                    }) { Label = TextVM.FromTextKey(TextKey.BUTTON_CONTINUE) };
                }

                return _continueCommand;
            }
        }
    }
}
