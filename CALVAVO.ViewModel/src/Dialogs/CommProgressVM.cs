using System.Collections.ObjectModel;
using System.Windows.Input;
using CALVAVO.Language;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Communication;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// Shows a controller job's steps while it runs. When it has ended the dialog stays with its
    /// buttons (Commands: Close first; the callers put theirs before it) and the text its owner
    /// sets, unless it closes by itself on success (closeOnSuccess). A failure is shown by the
    /// owner (CommFailureVM).
    /// </summary>
    public class CommProgressVM : DialogBase
    {
        private readonly CommProgress _progress;
        private readonly bool _closeOnSuccess;
        private readonly StandardCommand _closeCommand;
        private TextVM _headerText;
        private TextVM _messageAreaText;
        private string _stepText;
        private int _percent;
        private bool _isCompleted;

        public CommProgressVM(CommProgress progress, bool closeOnSuccess = false)
        {
            _progress = progress;
            _closeOnSuccess = closeOnSuccess;
            _closeCommand = new StandardCommand(OnClose, () => IsCompleted) { Label = TextVM.FromTextKey(TextKey.BUTTON_CLOSE) };
            Commands = new ObservableCollection<ICommand> { _closeCommand };
            _messageAreaText = TextVM.FromTextKey(TextKey.LABEL_DEVICE_COMMUNICATION_IN_PROGRESS);

            progress.ProgressChanged += (s, e) =>
            {
                Percent = e.Percent;
                StepText = e.Text;
            };
            progress.Ended += (s, e) =>
            {
                Percent = 100;
                IsCompleted = true;
                if (e.Success && _closeOnSuccess)
                {
                    Close();
                }
            };
        }

        public TextVM HeaderText
        {
            get { return _headerText; }
            set { Set(() => HeaderText, ref _headerText, value); }
        }

        /// <summary>The text under the progress: what the job is doing, then how it ended.</summary>
        public TextVM MessageAreaText
        {
            get { return _messageAreaText; }
            set { Set(() => MessageAreaText, ref _messageAreaText, value); }
        }

        /// <summary>The step under way.</summary>
        public string StepText
        {
            get { return _stepText; }
            private set { Set(() => StepText, ref _stepText, value); }
        }

        public int Percent
        {
            get { return _percent; }
            private set { Set(() => Percent, ref _percent, value); }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
            private set
            {
                Set(() => IsCompleted, ref _isCompleted, value);
                _closeCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>The buttons shown when the job has ended.</summary>
        public ObservableCollection<ICommand> Commands { get; private set; }

        /// <summary>
        /// Set after a send: closing the dialog then restarts the controller (system reset) when it
        /// is connected over the network, so that what was sent takes effect.
        /// </summary>
        public bool AllowResetAfterClose { get; set; }

        public override ICommand CancelCloseCommand
        {
            get { return _closeCommand; }
        }

        private void OnClose()
        {
            Close();
            if (AllowResetAfterClose && RootVM.DeviceVM.IsEthernetConnection())
            {
                RootVM.SystemResetCommand.Execute(null);
            }
        }
    }
}
