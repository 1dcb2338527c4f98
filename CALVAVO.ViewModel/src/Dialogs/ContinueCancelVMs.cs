using CALVAVO.Language;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// A question with Continue and Cancel; Continue tells the answer when it closes.
    /// </summary>
    public abstract class ContinueCancelVM : DialogBase
    {
        private StandardCommand _continueCommand;

        protected ContinueCancelVM(TextKey header, TextKey message)
        {
            HeaderText = TextVM.FromTextKey(header);
            MessageText = TextVM.FromTextKey(message);
        }

        public TextVM HeaderText { get; private set; }

        public TextVM MessageText { get; private set; }

        public StandardCommand ContinueCommand
        {
            get
            {
                if (_continueCommand == null)
                {
                    _continueCommand = new StandardCommand(OnContinue) { Label = TextVM.FromTextKey(TextKey.BUTTON_CONTINUE) };
                }

                return _continueCommand;
            }
        }

        protected virtual void OnContinue()
        {
            Continue = true;
            Close();
        }
    }

    /// <summary>Before the controller is reset to its factory default configuration.</summary>
    public class ResetFactoryDefaultVM : ContinueCancelVM
    {
        public ResetFactoryDefaultVM() : base(TextKey.RESET_TO_FACTORY_DEFAULT, TextKey.RESET_TO_FACTORY_DEFAULT_TEXT)
        {
        }
    }

    /// <summary>Before a configuration with ISD inputs goes to a controller without ISD.</summary>
    public class IncompatibleConfigVM : ContinueCancelVM
    {
        public IncompatibleConfigVM() : base(TextKey.INCOMPATIBLE_CONFIGURATION, TextKey.INCOMPATIBLE_CONFIGURATION_CONTENT)
        {
        }
    }

    /// <summary>
    /// Before a send: the response times may differ from those of earlier versions. The send goes
    /// on however it closes; DoNotShowAgain turns the alert off in the settings.
    /// </summary>
    public class ConfirmResponseTimeChangeVM : ContinueCancelVM
    {
        public ConfirmResponseTimeChangeVM() : base(TextKey.CONFIG_SUMMARY_RESPONSE_TIME_NOTE_PREV_VERSIONS_HEADER, TextKey.CONFIG_SUMMARY_RESPONSE_TIME_NOTE_PREV_VERSIONS)
        {
        }

        public bool DoNotShowAgain { get; set; }

        protected override void OnContinue()
        {
            if (DoNotShowAgain)
            {
                RootVM.RecentFileProvider.ShowResponseTimeDifferenceAlert = false;
            }
            base.OnContinue();
        }
    }
}
