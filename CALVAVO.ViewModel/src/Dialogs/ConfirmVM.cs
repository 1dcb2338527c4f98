using System.Collections.Generic;
using System.Linq;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Services;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// Asks the user to confirm the configuration the controller holds after a send, shown as
    /// read back from it. Confirm is possible once the list was scrolled to its end (the view sets
    /// HasScrolledToBottom) and the user agreed; DidConfirm tells the outcome when it closes.
    /// </summary>
    public class ConfirmVM : DialogBase
    {
        private bool _hasScrolledToBottom;
        private bool _isAgreed;
        private StandardCommand _confirmCommand;

        public ConfirmVM(BinaryProject binaryProject)
        {
            BinaryProject = binaryProject;
            Project project = binaryProject.ToXml().ToProject();
            ConfigurationName = project.ConfigurationName;
            ConfigurationCRC = "0x" + binaryProject.ConfigurationCRC.ToString("X8");
            Items = project.Elements.Select(e => e.FullName).ToList();
        }

        /// <summary>The configuration read back, which is the one confirmed.</summary>
        public BinaryProject BinaryProject { get; private set; }

        public string ConfigurationName { get; private set; }

        public string ConfigurationCRC { get; private set; }

        /// <summary>The configuration's elements, by name.</summary>
        public IEnumerable<string> Items { get; private set; }

        public bool HasScrolledToBottom
        {
            get { return _hasScrolledToBottom; }
            set
            {
                Set(() => HasScrolledToBottom, ref _hasScrolledToBottom, value);
                ConfirmCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsAgreed
        {
            get { return _isAgreed; }
            set
            {
                Set(() => IsAgreed, ref _isAgreed, value);
                ConfirmCommand.RaiseCanExecuteChanged();
            }
        }

        public bool DidConfirm { get; private set; }

        public StandardCommand ConfirmCommand
        {
            get
            {
                if (_confirmCommand == null)
                {
                    _confirmCommand = new StandardCommand(() =>
                    {
                        DidConfirm = true;
                        Close();
                    }, () => HasScrolledToBottom && IsAgreed) { Label = TextVM.FromTextKey(TextKey.BUTTON_CONFIRM) };
                }

                return _confirmCommand;
            }
        }
    }
}
