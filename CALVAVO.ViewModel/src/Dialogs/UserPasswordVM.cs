using System;
using CALVAVO.GaldeNo;
using CALVAVO.Language;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Communication;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;
using GalaSoft.MvvmLight.Messaging;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// Asks for a user's password before a job and checks it with the controller: over the
    /// network by logging in with it (NETWORK_LOGIN, which the controller needs before the job),
    /// over USB by USER_CONFIRM. The user must have one of the rights asked for (DEMAND_USER1:
    /// be user 1). A wrong password or a missing right is told in the dialog, which stays; on
    /// success it closes and the job goes on with the password.
    /// </summary>
    public class UserPasswordVM : DialogBase
    {
        private readonly PasswordDemandType _demand;
        private readonly Action<string, AuthData> _onSuccess;
        private readonly XS26Device _device;
        private readonly bool _giveAuthData;
        private string _password;
        private TextVM _errorText;
        private StandardCommand _okCommand;

        private UserPasswordVM(PasswordDemandType demand, Action<string, AuthData> onSuccess, XS26Device device, bool giveAuthData, IMessenger messenger)
        {
            _demand = demand;
            _onSuccess = onSuccess;
            _device = device;
            _giveAuthData = giveAuthData;
            MessengerInstance = messenger;
            PromptText = TextVM.FromTextKey(demand == PasswordDemandType.DEMAND_USER1 ? TextKey.ENTER_USER_1_PASSWORD : TextKey.ENTER_PASSWORD);
        }

        /// <summary>
        /// Asks for the password, the job going on with it and no AuthData (all it may change is
        /// allowed). Over USB a configuration that needs no password to be viewed (VIEW_CONFIG) is
        /// read without asking.
        /// </summary>
        public static void PromptForPassword(PasswordDemandType demand, Action<string, AuthData> onSuccess, XS26Device device, IMessenger messenger)
        {
            if (demand == PasswordDemandType.VIEW_CONFIG && device.GaldeNoClient.Type != ClientType.TCPClient)
            {
                var passwords = device.PasswordsRead();
                if (passwords.Success && !passwords.ReturnValue.User1.RequirePasswordToViewConfiguration)
                {
                    onSuccess(null, null);
                    return;
                }
            }
            new UserPasswordVM(demand, onSuccess, device, false, messenger).Show();
        }

        /// <summary>
        /// Asks for the password, the job going on with it and the user's AuthData (what that
        /// user may change).
        /// </summary>
        public static void PromptForNetworkPassword(PasswordDemandType demand, Action<string, AuthData> onSuccess, XS26Device device, IMessenger messenger)
        {
            new UserPasswordVM(demand, onSuccess, device, true, messenger).Show();
        }

        public TextVM HeaderText
        {
            get { return TextVM.FromTextKey(TextKey.LABEL_USER_ENTER_PASSWORD_HEADER); }
        }

        public TextVM PromptText { get; private set; }

        public string Password
        {
            get { return _password; }
            set { Set(() => Password, ref _password, value); }
        }

        /// <summary>Why the password was not taken; null until then.</summary>
        public TextVM ErrorText
        {
            get { return _errorText; }
            private set { Set(() => ErrorText, ref _errorText, value); }
        }

        public StandardCommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new StandardCommand(OnOk) { Label = TextVM.FromTextKey(TextKey.OkayButton) };
                }

                return _okCommand;
            }
        }

        private void OnOk()
        {
            string password = Password ?? string.Empty;
            ServiceResult result;
            UserRightsService user;
            if (_device.GaldeNoClient.Type == ClientType.TCPClient)
            {
                var login = _device.NetworkLogin(NetworkLoginMode.LOGIN, NetworkLoginService.ComputeHash(password));
                result = login;
                user = login.ReturnValue;
            }
            else
            {
                var confirm = _device.ConfirmUser(password);
                result = confirm;
                user = confirm.ReturnValue;
            }

            if (!result.Success)
            {
                // The controller refused it, or it is no PIN at all; a lost link is a failure.
                if (result.CompletionInfo.CompletionType != ServiceCompletionType.COMMUNICATION_FAILURE)
                {
                    ErrorText = TextVM.FromTextKey(TextKey.LABEL_WRONG_PASSWORD);
                    return;
                }
                Close();
                ShowDialog(new CommFailureVM(result));
                return;
            }

            if (!HasRight(user))
            {
                ErrorText = TextVM.FromTextKey(TextKey.COMMAND_NOT_AVAILABLE_CURRENT_USER);
                return;
            }

            AuthData authData = null;
            if (_giveAuthData)
            {
                authData = new AuthData
                {
                    AuthUser = user.AuthUser,
                    canCConfig = user.CanChangeConfiguration,
                    canCNetwork = user.CanChangeNetworkSettings,
                    User1Pin = user.AuthUser == AUTH_USER.USER ? password : null
                };
            }
            Continue = true;
            Close();
            _onSuccess(password, authData);
        }

        private bool HasRight(UserRightsService user)
        {
            if (user.AuthUser == AUTH_USER.USER)
            {
                return true;
            }
            return ((_demand & PasswordDemandType.VIEW_CONFIG) != 0 && user.CanViewConfiguration)
                   || ((_demand & (PasswordDemandType.CHANGE_CONFIG | PasswordDemandType.RESET_FACTORY_DEFAULT)) != 0 && user.CanChangeConfiguration)
                   || ((_demand & PasswordDemandType.CHANGE_NETWORK_SETTINGS) != 0 && user.CanChangeNetworkSettings);
        }
    }
}
