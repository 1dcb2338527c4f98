using CALVAVO.Language;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// The support dialog, opened by DeviceManagerVM.SupportDialogCommand: where to get help;
    /// it only closes.
    /// </summary>
    public class SupportDialogVM : DialogBase
    {
        public TextVM HeaderText
        {
            get { return TextVM.FromTextKey(TextKey.LABEL_SUPPORT_DIALOG_HEADING); }
        }

        public TextVM BodyText
        {
            get { return TextVM.FromTextKey(TextKey.LABEL_SUPPORT_DIALOG_BODY); }
        }
    }
}
