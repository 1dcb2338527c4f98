using System.Linq;
using System.Text.RegularExpressions;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.Model.Services;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Communication;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// Edits the PINs of users 1 to 3 (four digits, a trailing '*' for a corporate one), whether
    /// user 1's PIN is needed to view the configuration, and the rights of users 2 and 3. It edits
    /// either the controller's settings (read at once, written with user 1's PIN on Save) or those
    /// a configuration carries (for the memory card; Save keeps them in it). Unless UsbOnly, Save
    /// also marks in flex block 1 whether user 1's PIN is one of the user's own, which is what
    /// secures the network password. The three PINs must differ.
    /// </summary>
    public class PasswordManagerVM : DialogBase
    {
        private const string FACTORY_PIN = "1901";

        private readonly XS26Device _device;
        private readonly string _pin;
        private readonly BinaryProject _binaryProject;
        private readonly ReadPasswordSettingsService _passwords = new ReadPasswordSettingsService();
        private TextVM _errorText;
        private StandardCommand _saveCommand;

        /// <summary>The settings of the configuration, which Save keeps in it.</summary>
        public PasswordManagerVM(BinaryProject binaryProject)
        {
            _binaryProject = binaryProject;
            Load(binaryProject.User1, binaryProject.User2, binaryProject.User3);
        }

        /// <summary>The controller's settings, written with user 1's PIN; readOnly shows them without Save.</summary>
        public PasswordManagerVM(XS26Device device, string pin, bool readOnly)
        {
            _device = device;
            _pin = pin;
            ReadOnly = readOnly;
            var read = device.PasswordsRead();
            if (read.Success)
            {
                Load(read.ReturnValue.User1, read.ReturnValue.User2, read.ReturnValue.User3);
            }
            else
            {
                ReadOnly = true;
                ShowDialog(new CommFailureVM(read));
            }
        }

        public virtual TextVM HeaderText
        {
            get { return TextVM.FromTextKey(UsbOnly ? TextKey.LABEL_PASSWORD_MANAGER_SC10 : TextKey.LABEL_PASSWORD_MANAGER); }
        }

        /// <summary>No network password: the controller has no CVE or LVE (an SC10).</summary>
        public bool UsbOnly { get; set; }

        public bool ReadOnly { get; private set; }

        public string User1Pin { get; set; }

        public string User2Pin { get; set; }

        public string User3Pin { get; set; }

        public bool RequirePasswordToViewConfiguration { get; set; }

        public UserAttributes User2 { get { return _passwords.User2; } }

        public UserAttributes User3 { get { return _passwords.User3; } }

        /// <summary>Why Save did not go on; null until then.</summary>
        public TextVM ErrorText
        {
            get { return _errorText; }
            private set { Set(() => ErrorText, ref _errorText, value); }
        }

        public StandardCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new StandardCommand(OnSave, () => !ReadOnly) { Label = TextVM.FromTextKey(TextKey.BUTTON_SAVE) };
                }

                return _saveCommand;
            }
        }

        private void Load(MasterUserAttributes user1, UserAttributes user2, UserAttributes user3)
        {
            User1Pin = user1.Password.Value;
            User2Pin = user2.Password.Value;
            User3Pin = user3.Password.Value;
            RequirePasswordToViewConfiguration = user1.RequirePasswordToViewConfiguration;
            Copy(user2, _passwords.User2);
            Copy(user3, _passwords.User3);
        }

        private static void Copy(UserAttributes from, UserAttributes to)
        {
            to.AllowViewConfiguration = from.AllowViewConfiguration;
            to.AllowChangeConfiguration = from.AllowChangeConfiguration;
            to.AllowChangeNetworkSettings = from.AllowChangeNetworkSettings;
        }

        private void OnSave()
        {
            string[] pins = { User1Pin, User2Pin, User3Pin };
            if (pins.Any(p => p == null || !Regex.IsMatch(p, @"^\d{4}\*?$")))
            {
                ErrorText = TextVM.FromTextKey(TextKey.ENTER_NUMBERIC_PIN_CODE);
                return;
            }
            if (pins.Select(p => p.TrimEnd('*')).Distinct().Count() < pins.Length)
            {
                ErrorText = TextVM.FromTextKey(TextKey.PASSWORD_DUPLICATED_DETECTED);
                return;
            }
            _passwords.User1.Password.Value = User1Pin;
            _passwords.User1.RequirePasswordToViewConfiguration = RequirePasswordToViewConfiguration;
            _passwords.User2.Password.Value = User2Pin;
            _passwords.User3.Password.Value = User3Pin;
            bool ownNetworkPassword = User1Pin.TrimEnd('*') != FACTORY_PIN;

            if (_binaryProject != null)
            {
                _binaryProject.SetPassword(_passwords);
                if (!UsbOnly && _binaryProject.flexBlock1 != null)
                {
                    _binaryProject.flexBlock1.Block1Buffer[0] = (byte)(ownNetworkPassword ? 1 : 0);
                    _binaryProject.flexBlock1.ParseBuffer();
                }
            }
            else
            {
                ServiceResult result = _device.PasswordsWrite(_passwords, _pin);
                if (result.Success && !UsbOnly && _device.CveLveSupported)
                {
                    var flexBlock = _device.FlexBlocksRead();
                    result = flexBlock;
                    if (flexBlock.Success)
                    {
                        byte[] block = flexBlock.ReturnValue.FlexBlock;
                        block[0] = (byte)(ownNetworkPassword ? 1 : 0);
                        result = _device.FlexBlockWrite(block, User1Pin);
                    }
                }
                if (!result.Success)
                {
                    Close();
                    ShowDialog(new CommFailureVM(result));
                    return;
                }
                ShowDialog(new AlertVM(TextVM.FromTextKey(TextKey.ALERT_PASSWORD_SEND_SUCCESS)));
            }

            Continue = true;
            Close();
        }
    }

    /// <summary>
    /// The password manager of a controller connected over the network (or of a configuration
    /// for one): user 1's PIN is the network password too, and Save secures it.
    /// </summary>
    public class NetworkPasswordManagerVM : PasswordManagerVM
    {
        public NetworkPasswordManagerVM(BinaryProject binaryProject) : base(binaryProject)
        {
        }

        public NetworkPasswordManagerVM(XS26Device device, string pin, bool readOnly) : base(device, pin, readOnly)
        {
        }

        public override TextVM HeaderText
        {
            get { return TextVM.FromTextKey(TextKey.LABEL_SET_NETWORK_PASSWORD); }
        }
    }
}
