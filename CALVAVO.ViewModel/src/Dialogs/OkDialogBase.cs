using System.Windows.Input;
using CALVAVO.Language;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// A dialog closed by its OK button; cancelling it does the same.
    /// </summary>
    public abstract class OkDialogBase : DialogBase
    {
        private StandardCommand _okCommand;

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        public StandardCommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new StandardCommand(Close) { Label = TextVM.FromTextKey(TextKey.OkayButton) };
                }

                return _okCommand;
            }
        }

        public override ICommand CancelCloseCommand
        {
            get { return OkCommand; }
        }
    }
}
