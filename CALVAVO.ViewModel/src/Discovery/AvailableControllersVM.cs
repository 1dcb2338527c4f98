using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CALVAVO.GaldeNo;
using CALVAVO.Language;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Communication;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Discovery
{
    /// <summary>
    /// The controllers the program can connect to over the network: those whose address the user
    /// entered (the program finds none by itself). Connect links the device manager to one, over
    /// plain TCP or TLS as chosen (the choice is hidden in the view unless asked for), and closes
    /// the list once connected.
    /// </summary>
    public class AvailableControllersVM : DialogBase
    {
        private readonly List<ControllerInformation> _manualEntries = new List<ControllerInformation>();
        private string _manualIPAddress;
        private TextVM _messageText;
        private string _progressText;
        private int _progressPercent;
        private StandardCommand _addCommand;
        private StandardCommand<ControllerInformation> _connectCommand;

        public AvailableControllersVM()
        {
            Controllers = new ObservableCollection<ControllerInformation>();
            SelectedStreamType = TCPStreamType.UnSecured;
        }

        public ObservableCollection<ControllerInformation> Controllers { get; private set; }

        public IEnumerable<TCPStreamType> StreamTypes
        {
            get { return Enum.GetValues(typeof(TCPStreamType)).Cast<TCPStreamType>(); }
        }

        public TCPStreamType SelectedStreamType { get; set; }

        /// <summary>The address the user types for a controller to add.</summary>
        public string ManualIPAddress
        {
            get { return _manualIPAddress; }
            set { Set(() => ManualIPAddress, ref _manualIPAddress, value); }
        }

        /// <summary>Why the last add or connect did not work; null otherwise.</summary>
        public TextVM MessageText
        {
            get { return _messageText; }
            private set { Set(() => MessageText, ref _messageText, value); }
        }

        public string ProgressText
        {
            get { return _progressText; }
            private set { Set(() => ProgressText, ref _progressText, value); }
        }

        public int ProgressPercent
        {
            get { return _progressPercent; }
            private set { Set(() => ProgressPercent, ref _progressPercent, value); }
        }

        /// <summary>Adds the controller at ManualIPAddress to the list.</summary>
        public StandardCommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    _addCommand = new StandardCommand(OnAdd) { Label = TextVM.FromTextKey(TextKey.ENTER_IP_MANUALLY_HERE) };
                }

                return _addCommand;
            }
        }

        /// <summary>Connects to the controller given as the parameter.</summary>
        public StandardCommand<ControllerInformation> ConnectCommand
        {
            get
            {
                if (_connectCommand == null)
                {
                    _connectCommand = new StandardCommand<ControllerInformation>(c => OnConnect(c),
                        c => c != null && !RootVM.DeviceVM.NetworkConnectionInProgress) { Label = TextVM.FromTextKey(TextKey.CONNECT) };
                }

                return _connectCommand;
            }
        }

        public bool IsItemManualEntryInControllerList(ControllerInformation controllerInformation)
        {
            return controllerInformation != null && _manualEntries.Contains(controllerInformation);
        }

        /// <summary>Takes a controller the user entered off the list.</summary>
        public void RemoveFromControllerList(ControllerInformation controllerInformation)
        {
            if (IsItemManualEntryInControllerList(controllerInformation))
            {
                _manualEntries.Remove(controllerInformation);
                Controllers.Remove(controllerInformation);
            }
        }

        private void OnAdd()
        {
            IPAddress address;
            if (!IPAddress.TryParse((ManualIPAddress ?? string.Empty).Trim(), out address) || address.GetAddressBytes().Length != 4)
            {
                MessageText = TextVM.FromTextKey(TextKey.INVALID_IP_ADDRESS_STRING);
                return;
            }
            MessageText = null;
            if (Controllers.Any(c => c.IPAddress.Equals(address)))
            {
                return;
            }
            var controller = new ControllerInformation(address);
            _manualEntries.Add(controller);
            Controllers.Add(controller);
        }

        /// <summary>
        /// Connects on a worker, showing its progress; the device manager takes the controller as
        /// its device. Returns the connected device, or null.
        /// </summary>
        public async Task<XS26Device> OnConnect(ControllerInformation controllerInformation)
        {
            DeviceManagerVM deviceManager = RootVM.DeviceVM;
            TCPStreamType streamType = SelectedStreamType;
            var progress = new Progress<ProgressReportArg>(p =>
            {
                ProgressPercent = p.Percent;
                ProgressText = p.Text;
            });
            MessageText = null;
            _connectCommand.RaiseCanExecuteChanged();

            DeviceManagerVM.NetworkConnectionResult result = DeviceManagerVM.NetworkConnectionResult.CONNECT_TIMEOUT;
            XS26Device device = await Task.Run(() => deviceManager.CreateNetworkDeviceInstance(controllerInformation, streamType, progress, out result));
            _connectCommand.RaiseCanExecuteChanged();

            switch (result)
            {
                case DeviceManagerVM.NetworkConnectionResult.CONNECT_SUCCESS:
                    RootVM.AllowToolBarEthernetOnlyOptions = true;
                    Close();
                    break;
                case DeviceManagerVM.NetworkConnectionResult.CONNECT_BLOCKED_CVE_LVE_DISABLED:
                    MessageText = TextVM.FromTextKey(TextKey.WARNING_NOT_CONNECTION_DISABLE_CVE_LVE_DISABLING);
                    break;
                default:
                    MessageText = TextVM.FromTextKey(TextKey.CONNECTION_TIMEOUT_CONTROLLER_CANNOT_BE_CONNECTED);
                    break;
            }
            return device;
        }
    }
}
