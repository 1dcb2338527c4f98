using CALVAVO.ViewModel.Dialogs;

namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Asks for a dialog to be shown; the RootVM on the same messenger puts it on its dialog
    /// stack.
    /// </summary>
    public class ShowDialogMessage
    {
        public ShowDialogMessage(DialogBase dialog)
        {
            Dialog = dialog;
        }

        public DialogBase Dialog { get; private set; }
    }
}
