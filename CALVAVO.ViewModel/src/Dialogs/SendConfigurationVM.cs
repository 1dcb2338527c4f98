/*
 * Drives writing a configuration, or a factory default configuration, to a connected device from a
 * dialog. SendConfigurationVM exposes project values as display properties and commands.
 * OnSendConfiguration reads the device's configuration CRC and passwords to decide whether a PIN
 * must be asked for; prompts go through UserPasswordVM, whose callback calls the method again with
 * the entered PIN and AuthData. The root's confirmed binary is then sent, or the project if there
 * is none, with progress and result dialogs. A successful confirmed project send is either handed
 * to a BackgroundWorker as SetModelWorkerThreadArgument or applied to the root model directly.
 * OnFactoryDefault follows the same prompt-then-re-enter pattern, and ResetFactoryDefaultSuccessVM
 * can trigger a system reset when closed over Ethernet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Property;
using CALVAVO.Model.Services;
using CALVAVO.Networking;
using CALVAVO.ViewModel.Communication;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;
using Boolean = System.Boolean;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// Result of a PIN prompt that is handed back to the send callback; OnSendConfiguration reads
    /// AuthUser and canCNetwork to decide which items the write-selection dialog may offer.
    /// </summary>
    public class AuthData
    {
        public bool canCNetwork;
        public bool canCConfig;
        public AUTH_USER AuthUser;
        public string User1Pin;
    }

    /// <summary>
    /// What DeviceManagerVM's worker applies after a send: the configuration read back, and
    /// whether the PIN is still to be set.
    /// </summary>
    public class SetModelWorkerThreadArgument
    {
        public BinaryProject Project { get; set; }
        public bool NeedSetPassword { get; set; }
    }

    /// <summary>
    /// Dialog view model built around either a BinaryProject, used by OnFactoryDefault, or a
    /// Project, used by the display properties, CanSendConfiguration and the project send path;
    /// each constructor leaves the other field null.
    /// </summary>
    public class SendConfigurationVM :DialogBase
    {
        private readonly Project _project;
        private readonly XS26Device _device;
        private readonly BinaryProject _binaryProject;


        public SendConfigurationVM(BinaryProject binProject, XS26Device device)
        {
            _binaryProject = binProject;
            _device = device;
        }

        public SendConfigurationVM(Project project, XS26Device device )
        {
            _project = project;
            _device = device;
        }

        public Boolean IsEthernetEnabled
        {
            get { return _project.IsEthernetEnabled; }
            set { }
        }

        public String ConfigurationName
        {
            get { return _project.ConfigurationName; }
            set { }
        }

        public String ProjectName
        {
            get { return _project.ProjectName; }
            set { }
        }

        public String Author
        {
            get { return _project.Author; }
            set { }
        }

        /// <summary>
        /// Reports the current date in the culture's short format each time it is read, not a date
        /// stored with the project.
        /// </summary>
        public String DateConfirmed
        {
            get { return DateTime.Now.ToShortDateString(); }
            set { }
        }

        public string ConfigurationCRC
        {
            // Builds the binary from the project on every read and formats its CRC as eight
            // uppercase hex digits, so a CRC of 43981 shows as 0x0000ABCD; if there are any build
            // errors it returns an empty string without building.
            get { return _project.BuildErrors.Count == 0 ? "0x" + BinaryProject.CreateFromProject(_project).ConfigurationCRC.ToString("X8") : string.Empty; }
            set { }
        }

        /// <summary>
        /// Reads the same project value as Author.
        /// </summary>
        public String ConfiguredBy
        {
            get { return _project.Author; }
            set { }
        }

        public String IPAddress
        {
            get { return _project.EthernetProperties.EthernetSettings.IPAddress.Text; }
            set { }
        }

        public String SubnetMask
        {
            get { return _project.EthernetProperties.EthernetSettings.SubnetMask.Text; }
            set { }
        }

        public String GatewayAddress
        {
            get { return _project.EthernetProperties.EthernetSettings.GatewayAddress.Text; }
            set { }
        }

        public LinkOptionType LinkSpeed
        {
            get { return _project.EthernetProperties.EthernetSettings.LinkOption;}
            set { }
        }

        public String DeviceName
        {
            get { return _project.EthernetProperties.EthernetSettings.ControllerName; }
            set { }
        }

        // The controller's MAC address is read by no service.
        public String MacID
        {
            get { return string.Empty; }
            set { }
        }

        private StandardCommand _sendConfigurationCommand;

        /// <summary>
        /// Created on first read and cached; it is enabled only while the project has no build
        /// errors, through CanSendConfiguration.
        /// </summary>
        public StandardCommand SendConfigurationCommand
        {
            get
            {
                if (_sendConfigurationCommand == null)
                    _sendConfigurationCommand = new ViewModel.Command.StandardCommand(OnSendConfiguration, CanSendConfiguration);

                return _sendConfigurationCommand;
            }
        }

        //some people expect to push a button when in the context of a dialog
        //even though the image shows the action
        public void OnSendConfiguration()
        {
            // Sends the configuration only and supplies no PIN, so the factory-configuration check
            // or a prompt below decides how to continue.
            OnSendConfiguration(false, null, null);
        }

        /// <summary>
        /// Entry and re-entry point of the send flow. When called without a PIN it either prompts
        /// and is called again with the entered PIN and AuthData, or fills the PIN in itself for a
        /// factory configuration. Once a PIN is known it closes this dialog and starts the send. A
        /// non-null setModelWorkerThread receives the read-back configuration instead of it being
        /// applied here.
        /// </summary>
        public void OnSendConfiguration(bool sendNetwork, 
            string configModePassword, BackgroundWorker setModelWorkerThread,
            AuthData aData = null)
        {
            // Set only when the device holds a factory configuration; it lets a non-TCP connection
            // re-send with the fixed PIN instead of prompting.
            Boolean AutoReSend = false;

            var readConfigCRC = _device.ReadConfigInfo();
            Boolean needSetPassword = false;
            var readPasswords = _device.PasswordsRead();

            // A missing read result counts as CRC 0, which matches neither of the factory values
            // checked below.
            var crcVal = readConfigCRC.ReturnValue == null ? 0 : readConfigCRC.ReturnValue.CRC;

            // DefaultPin is true only when the passwords were read and user 1's PIN equals the
            // fixed string that the factory path below also falls back to.
            RootVM.DeviceVM.DefaultPin = readPasswords.Success && readPasswords.ReturnValue.User1.Password.Value == "1901";

            // The factory check runs only on the first call, before any PIN is supplied, and only
            // when the CRC read succeeded.
            if ((configModePassword == null) && (readConfigCRC.Success))
            {
                // Either of these two CRC values is treated as a factory configuration.
                if (crcVal == 0xBF2BFFF9 || crcVal == 0x9328327D)
                {
                    //detected factory config
                    AutoReSend = true;
                    RootVM.DeviceVM.WasFactoryDefault = true;

                    // Uses the device's own user 1 PIN when it could be read, otherwise the fixed
                    // string. On a device without CveLveSupported this makes the send go ahead
                    // without a prompt.
                    if (readPasswords.Success)
                        configModePassword = readPasswords.ReturnValue.User1.Password.Value;
                    else
                        configModePassword = "1901";

                    // With a factory configuration, network settings are added only when the base
                    // module descriptor reports Ethernet.
                    if (_device.ModelInfo.BaseModuleInformation.ModuleDescriptor.HasEthernet)
                    {
                        sendNetwork = true;
                    }
                    needSetPassword = true;
                }
            }

            // A supplied PIN equal to the device's current user PIN while that is still the
            // default PIN means the PIN was never changed, so the user is offered to set a new one.
            if (!needSetPassword && configModePassword != null && RootVM.DeviceVM.DefaultPin && readPasswords.ReturnValue.User1.Password.Value == configModePassword)
            {
                needSetPassword = true;
            }
            

            // Prompts when no PIN is known yet, and also for a factory configuration on a device
            // reporting CveLveSupported, even though a PIN was filled in above.
            if ((configModePassword == null) || (AutoReSend && RootVM.DeviceVM.Device.CveLveSupported))
            {
                // CHANGE_CONFIG is always requested; the network-settings flag is OR-ed in only
                // when network settings will be sent.
                PasswordDemandType passType = PasswordDemandType.CHANGE_CONFIG;

                if(sendNetwork)
                {
                    passType = passType | PasswordDemandType.CHANGE_NETWORK_SETTINGS;
                }

                // TCP connections use the network password prompt. Its callback re-enters this
                // method with the PIN and AuthData and keeps sendNetwork and the worker.
                if( _device.GaldeNoClient.Type == CALVAVO.GaldeNo.ClientType.TCPClient )
                {
                    UserPasswordVM.PromptForNetworkPassword(passType, (string pwd, AuthData authData) => OnSendConfiguration(sendNetwork, pwd, setModelWorkerThread, authData), _device, MessengerInstance);
                }
                else if( AutoReSend )
                {
                    // Reached only for a factory configuration on a CveLveSupported device over a
                    // non-TCP client. It re-enters with the fixed PIN and no AuthData, so the
                    // factory check is skipped and needSetPassword comes only from the default-PIN
                    // test.
                    OnSendConfiguration(sendNetwork, "1901", setModelWorkerThread);
                }
                else
                {
                   UserPasswordVM.PromptForPassword(passType, (string pwd, AuthData authData) => OnSendConfiguration(sendNetwork, pwd, setModelWorkerThread, authData), _device, MessengerInstance);
                }
            }
            else
            {
                // This dialog closes before anything is sent; every later step shows its own
                // dialogs.
                Close();

                // Captured by the save-button command so the configuration read back on completion
                // can still be saved afterwards.
                BinaryProject confirmedBinaryToSave = null;

                ConfirmVM confirmDialog = null;
                // Given to the device's SendConfig as a factory. It keeps the ConfirmVM it creates
                // so the completion handler can check DidConfirm, and it leaves confirmDialog null
                // if it is never called.
                Func<BinaryProject, ConfirmVM> getConfirmDialog = (BinaryProject bp) =>
                {
                    confirmDialog = new ConfirmVM(bp);
                    return confirmDialog;
                };

                CommProgress<BinaryProject> progress = null;

                // When the root already holds a confirmed binary, that binary is sent as is and
                // the method returns; the project-based path below runs only when ModelConfirmed
                // is null.
                var binProject = RootVM.ModelConfirmed;

                if (binProject != null)
                {
                    if(needSetPassword)
                    {
                        // Marks the PIN change as pending before the user chooses; it is cleared
                        // again only when the user continues the selection dialog.
                        RootVM.DeviceVM.NeedSetPassword = true;
                    }

                    Boolean canCNetwork = true;
                    Boolean canCPassword = true;
                    Boolean canCConfig = true;

                    // Without AuthData, all three items stay allowed. A login other than USER may
                    // change network settings only if canCNetwork allows it, may never change the
                    // PIN or configuration, and drops any PIN request.
                    if(aData != null)
                    {
                        if(aData.AuthUser == AUTH_USER.USER)
                        {
                            canCNetwork = true;
                            canCPassword = true;
                            canCConfig = true;
                        }
                        else
                        {
                            canCNetwork = aData.canCNetwork;
                            canCPassword = false;
                            canCConfig = false;
                            if(needSetPassword)
                            {
                                needSetPassword = false;
                            }
                        }
                    }

                    // Both operands are plain bools, so | gives the same result as ||. When
                    // network or PIN items are involved, the send starts only from the selection
                    // dialog's close handler, and this method returns before it runs.
                    if (sendNetwork | needSetPassword)
                    {
                        WriteConfigItemsSelectVM selectVm = new WriteConfigItemsSelectVM(sendNetwork, canCNetwork, needSetPassword, canCPassword);
                        selectVm.ShowPassword = canCConfig;

                        MessengerInstance.Send(new ShowDialogMessage(selectVm));

                        selectVm.RequestClose += (s1, e1) =>
                        {
                            if (selectVm.DidContinue)
                            {
                                // The user's choices in the selection dialog, not the requested
                                // flags, decide whether network settings and the PIN are written.
                                progress = _device.SendBinaryConfig(binProject, configModePassword, selectVm.SendNetwork, selectVm.SendPassword);
                                if(needSetPassword)
                                {
                                    RootVM.DeviceVM.NeedSetPassword = false;
                                    needSetPassword = false;
                                }
                                ShowProgressDialog(progress, false).AllowResetAfterClose = true;
                            }
                        };

                        return;
                    }
                    else
                    {
                        // With neither network nor PIN items, the confirmed binary is written with
                        // both flags set to false.
                        progress = _device.SendBinaryConfig(binProject, configModePassword, false, false);
                        ShowProgressDialog(progress, false).AllowResetAfterClose = true;
                        return;
                    }
                }

                // Sends the project rather than a binary. The two build exceptions each show an
                // error dialog and return before any progress dialog, leaving progress unset.
                Action<bool, bool> SendConfig = (bool SendNetwork, bool ShowProgress) =>
                {
                    try
                    {
                        progress = _device.SendConfig(_project, SendNetwork, getConfirmDialog, configModePassword);
                    }
                    catch (BinaryProject.ParseProjectException ex)
                    {
                        ExceptionDialogVM dialog = new ExceptionDialogVM(
                            ex,
                            new KeyTextVM(TextKey.WriteConfigFailedExtMsg),
                            true,
                            false);

                        ShowDialog(dialog);
                        return;
                    }
                    catch (BinaryProject.BinaryRuleCheckException ex)
                    {
                        ExceptionDialogVM dialog = new ExceptionDialogVM(
                            ex,
                            new KeyTextVM(TextKey.Excp_ConfRuleMismatch_Ext),
                            true,
                            false);

                        ShowDialog(dialog);
                        return;
                    }
                    // Both call sites below pass showProgress, which is always true, so the
                    // completion handling is always attached.
                    if (ShowProgress)
                    {
                        var progressDialog = new CommProgressVM(progress);
                        progressDialog.HeaderText = TextVM.FromTextKey(TextKey.WriteConfigProgress);
                        ShowDialog(progressDialog);

                        progress.Completed += (s, e) =>
                        {
                            // Completion of the animation service closes the progress dialog and
                            // skips all further result handling.
                            if ((e.CompletionInfo.CompletionType == ServiceCompletionType.Completed) &&
                                (e.CompletionInfo.ServiceType == ServiceType.DISPLAY_THE_ANIMATION))
                            {
                                //when the animation starts playing then close up 
                                progressDialog.CancelCloseCommand.Execute(null);

                                return;
                            }

                            if (e.Success)
                            {
                                // When getConfirmDialog was never called, only the completion
                                // message is shown and nothing is saved or applied.
                                if (confirmDialog != null)
                                {
                                    if (confirmDialog.DidConfirm)
                                    {
                                        //if network settings are included in the download
                                        //then the IP address will be changed before completion
                                        //of the download is handshaked back to the ViewModel
                                        //and therefore the display message must warn the user
                                        //about the expected disconnect.

                                        if (SendNetwork)
                                        {
                                            
                                            // On SC10 with a PIN still to be set, the completion
                                            // message is left as it was.
                                            if (!(RootVM.IsSC10 && needSetPassword))
                                            {
                                                progressDialog.MessageAreaText = TextVM.FromTextKey(TextKey.WriteConfigNetCompleteMsgExt);
                                            }
                                        }
                                        else
                                        {
                                            if (!(RootVM.IsSC10 && needSetPassword))
                                            {
                                                progressDialog.MessageAreaText = TextVM.FromTextKey(TextKey.WriteConfigOnlyCompleteMsgExt);
                                            }                                            
                                        }

                                        confirmedBinaryToSave = e.Result;

                                        // A save button is offered only when no PIN change
                                        // follows. The dialog's first command is removed and added
                                        // back after the new button, so both end up last, with the
                                        // save button first.
                                        if (needSetPassword == false)
                                        { 
                                            var ButtonCommand = new StandardCommand(
                                            () =>
                                            {
                                                // Guards against a click before a result was stored.
                                                if (confirmedBinaryToSave == null)
                                                    return;

                                                var fileInfo = RootVM.DialogProvider.GetSaveFileConfirmed(RootVM.RecentFileProvider.LastDirectory, "");
                                                if (fileInfo != null)
                                                {
                                                    // An existing file at the chosen path is deleted
                                                    // before the confirmed binary is written there, and
                                                    // the path becomes ModelFile only if none was set.
                                                    if (fileInfo.Exists)
                                                        fileInfo.Delete();

                                                    RootVM.WriteConfirmedConfig(confirmedBinaryToSave, fileInfo);

                                                    if (RootVM.ModelFile == null)
                                                        RootVM.ModelFile = fileInfo;

                                                    if(progressDialog != null)
                                                        progressDialog.Close();
                                                }
                                                
                                            });

                                            ButtonCommand.Label = new KeyTextVM(TextKey.MainSaveConfirmedConfig);

                                            var b = progressDialog.Commands[0];
                                            progressDialog.Commands.Remove(b);
                                            progressDialog.Commands.Add(ButtonCommand);
                                            progressDialog.Commands.Add(b);
                                        }

                                        // With a worker, applying the result and the pending PIN
                                        // flag is left to it through RunWorkerAsync. Otherwise the
                                        // model is rebuilt here from the binary with the current
                                        // Ethernet properties, and ModelFile is saved before the
                                        // rebuild and restored after it.
                                        if (setModelWorkerThread != null)
                                        {
                                            SetModelWorkerThreadArgument workerArg = new SetModelWorkerThreadArgument();
                                            workerArg.Project = e.Result;
                                            workerArg.NeedSetPassword = needSetPassword;
                                            setModelWorkerThread.RunWorkerAsync(workerArg);
                                        }
                                        else
                                        {
                                            FileInfo oldFile = RootVM.ModelFile;
                                            Owner oldOwner = RootVM.Model.EthernetProperties;

                                            RootVM.ModelSetFromBinary(e.Result, oldOwner, false);

                                            RootVM.ModelFile = oldFile;

                                            // Flags the pending PIN change only after the model
                                            // has been replaced.
                                            if (needSetPassword == true)
                                            {
                                                RootVM.DeviceVM.NeedSetPassword = true;
                                            }
                                        }
                                    }
                                    else
                                        progressDialog.CancelCloseCommand.Execute(null);
                                }
                                else
                                {
                                    progressDialog.MessageAreaText = TextVM.FromTextKey(TextKey.WriteConfigOnlyCompleteMsgExt);
                                    
                                    
                                }
                            }
                            else
                            {
                                // On failure the progress dialog is closed before the failure
                                // dialog is shown.
                                progressDialog.CancelCloseCommand.Execute(null);

                                var failureVM = new CommFailureVM(e);
                                ShowDialog(failureVM);
                            }
                        };
                    }

                    // Runs once the send has started, but not after either build exception returns
                    // early.
                    if (RootVM.DeviceVM.IsEthernetConnection())
                    {
                        RootVM.AllowSystemReset = true;
                    }
                };

                Boolean showProgress = true;

                // When network settings are requested, a selection dialog offering only network
                // settings, with no PIN item, gates the send; the user's SendNetwork choice is
                // passed on.
                if (sendNetwork)
                {
                    WriteConfigItemsSelectVM selectVm = new WriteConfigItemsSelectVM(sendNetwork, true, false, false);
                    selectVm.ShowPassword = false;

                    MessengerInstance.Send(new ShowDialogMessage(selectVm));

                    selectVm.RequestClose += (s1, e1) =>
                    {
                        if (selectVm.DidContinue)
                        {
                            SendConfig(selectVm.SendNetwork, showProgress);
                        }
                    };
                }
                else
                {
                    SendConfig(sendNetwork, showProgress);
                }
                
            }
        }

        /// <summary>
        /// Shows a progress dialog for a binary send and handles its completion. The animation
        /// start closes the dialog. Success shows the completion message and also closes the dialog
        /// when AutoClose is true. Failure closes it and shows CommFailureVM. The dialog is
        /// returned so callers can set further options.
        /// </summary>
        private CommProgressVM ShowProgressDialog(CommProgress<BinaryProject> progress, Boolean AutoClose = false)
        {
            var progressDialog = new CommProgressVM(progress);
            progressDialog.HeaderText = TextVM.FromTextKey(TextKey.WriteConfigProgress);
            ShowDialog(progressDialog);

            progress.Completed += (s, e) =>
            {
                if ((e.CompletionInfo.CompletionType == ServiceCompletionType.Completed) &&
                    (e.CompletionInfo.ServiceType == ServiceType.DISPLAY_THE_ANIMATION))
                {
                    //when the animation starts playing then close up 
                    progressDialog.CancelCloseCommand.Execute(null);

                    return;
                }

                if (e.Success)
                {
                    progressDialog.MessageAreaText = TextVM.FromTextKey(TextKey.WriteConfigOnlyCompleteMsgExt);

                    if (AutoClose)
                        progressDialog.Close();
                }
                else
                {
                    progressDialog.CancelCloseCommand.Execute(null);

                    var failureVM = new CommFailureVM(e);
                    ShowDialog(failureVM);
                }
            };

            return progressDialog;
        }

        /// <summary>
        /// Reads the project's build errors, so it relies on the Project constructor having been
        /// used.
        /// </summary>
        private Boolean CanSendConfiguration()
        {
            return _project.BuildErrors.Count == 0;
        }

        private StandardCommand _sendConfigAndNetworkCommand;
        public StandardCommand SendConfigAndNetworkCommand
        {
            get
            {
                if (_sendConfigAndNetworkCommand == null)
                    _sendConfigAndNetworkCommand = new ViewModel.Command.StandardCommand(OnSendConfigAndNetwork, CanSendConfigAndNetwork);

                return _sendConfigAndNetworkCommand;
            }
        }

        /// <summary>
        /// Same flow as the plain send, but asks for network settings as well, which adds
        /// CHANGE_NETWORK_SETTINGS to the prompt.
        /// </summary>
        public void OnSendConfigAndNetwork()
        {
            OnSendConfiguration(true, null, null);
        }

        /// <summary>
        /// Uses the same enabling rule as the plain send.
        /// </summary>
        private Boolean CanSendConfigAndNetwork()
        {
            return CanSendConfiguration();
        }

        private StandardCommand _cancelCommand;
        public StandardCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new ViewModel.Command.StandardCommand(Close);

                return _cancelCommand;
            }
        }


        /// <summary>
        /// Both the cancel action and the dialog's close action only close this dialog; no device
        /// call is made.
        /// </summary>
        public override ICommand CancelCloseCommand
        {
            get { return CancelCommand; }
        }

        /// <summary>
        /// Follows the same prompt-then-re-enter pattern as OnSendConfiguration, asking for
        /// RESET_FACTORY_DEFAULT. The AuthData from the prompt is ignored, and the binary sent is
        /// the one given to the BinaryProject constructor.
        /// </summary>
        public void OnFactoryDefault(string configModePassword)
        {
            if (configModePassword == null)
            {
                PasswordDemandType passType = PasswordDemandType.RESET_FACTORY_DEFAULT;
                if (_device.GaldeNoClient.Type == CALVAVO.GaldeNo.ClientType.TCPClient)
                {
                    UserPasswordVM.PromptForNetworkPassword(passType, (string pwd, AuthData lData) => OnFactoryDefault(pwd), _device, MessengerInstance);
                }
                else
                {
                    UserPasswordVM.PromptForPassword(passType, (string pwd, AuthData lData) => OnFactoryDefault(pwd), _device, MessengerInstance);
                }
            }
            else
            {
                Close();

                CommProgress<BinaryProject> progress = null;

                progress = _device.SendFactoryConfig(_binaryProject, configModePassword);

                // With AutoClose true, the progress dialog closes on success; the handler added
                // below also reloads the model and shows the success notice.
                ShowProgressDialog(progress, true);

                progress.Completed += (s, e) =>
                {
                    if (e.Success)
                    {
                        // The current model's Ethernet properties are reused for the reloaded
                        // model, with CveEnabled and LveEnabled both set to false when the device
                        // reports CveLveSupported and to true otherwise.
                        var originalEthernetProperties = RootVM.Model.EthernetProperties;
                        if (_device.CveLveSupported)
                        {
                            originalEthernetProperties.EthernetSettings.CveEnabled
                                = originalEthernetProperties.EthernetSettings.LveEnabled = false;
                        }
                        else
                        {
                            originalEthernetProperties.EthernetSettings.CveEnabled
                                = originalEthernetProperties.EthernetSettings.LveEnabled = true;
                        }

                        // The model rebuild is queued through BeginInvoke from a thread-pool task
                        // instead of running inside this handler.
                        Task.Run(() =>
                        {
                            BeginInvoke(() =>
                            {
                                RootVM.ModelSetFromBinary(e.Result, originalEthernetProperties, false);
                            });
                        });

                        var dlg = new ResetFactoryDefaultSuccessVM();
                        // With this set, closing the notice issues a system reset when the
                        // connection is Ethernet.
                        dlg.AllowResetAfterClose = true;
                        ShowDialog(dlg);
                        if(RootVM.DeviceVM.IsEthernetConnection())
                        {
                            RootVM.AllowSystemReset = true;
                        }
                    }
                    else
                    {
                        var dlg = new CommFailureVM(e);
                        ShowDialog(dlg);
                    }
                };
            }
        }
    }

    /// <summary>
    /// Success notice after a factory reset. Its close command closes the notice and, when
    /// AllowResetAfterClose is set and the connection is Ethernet, executes the root's
    /// SystemResetCommand.
    /// </summary>
    public class ResetFactoryDefaultSuccessVM : DialogBase
    {
        public bool AllowResetAfterClose = false;

        private StandardCommand _cancelCommand;
        public StandardCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new StandardCommand(OnClose);

                return _cancelCommand;
            }
        }

        public void OnClose()
        {
            // The notice is closed first, so the reset command runs after it is gone.
            Close();
            if (AllowResetAfterClose && this.RootVM.DeviceVM.IsEthernetConnection())
            {
                this.RootVM.SystemResetCommand.Execute(null);
            }
        }

        public override ICommand CancelCloseCommand
        {
            get { return CancelCommand; }
        }
    }
}
