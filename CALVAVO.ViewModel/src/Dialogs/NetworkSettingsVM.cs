/*
 * Binds the network dialog's fields directly to the project's EthernetSettings, so every accepted
 * edit changes the project at once, with no copy to commit or discard. The three address setters
 * go through SetAddress, which writes only text that both parses and passes that field's check.
 * Enabling Ethernet, CVE or LVE recalculates the project's feature ID. Turning CVE or LVE on also
 * sets trackCveLveEnabling, which stays set until ExternalUpdateNetworkSettings imports the
 * controller's settings and clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Property;
using CALVAVO.Networking;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// The project's network settings (RootVM.networkVM while shown), with the controller's send
    /// and receive. Turning CVE or LVE on is tracked (trackCveLveEnabling): after the settings were
    /// sent, the controller's are taken back into the project (ExternalUpdateNetworkSettings). An
    /// address that does not parse keeps the old one and is told in ErrorText.
    /// </summary>
    public class NetworkSettingsVM : DialogBase
    {
        private readonly Project _project;
        private TextVM _errorText;

        public NetworkSettingsVM(Project project)
        {
            _project = project;
        }

        /// <summary>True once CVE or LVE was turned on here, until the controller's settings were taken back.</summary>
        public bool trackCveLveEnabling { get; private set; }

        /// <summary>
        /// Read through the project on every access rather than cached, so each getter and setter
        /// works on the project's current settings object.
        /// </summary>
        private EthernetSettings Settings
        {
            get { return _project.EthernetProperties.EthernetSettings; }
        }

        public bool EthernetEnabled
        {
            get { return Settings.EthernetEnabled; }
            set { Settings.EthernetEnabled = value; Changed(); }
        }

        public string IPAddress
        {
            get { return Settings.IPAddress.Text; }
            set { SetAddress(value, a => Settings.IPAddress = a, IPv4Address.IsIPAddressValid); }
        }

        public string SubnetMask
        {
            get { return Settings.SubnetMask.Text; }
            set { SetAddress(value, a => Settings.SubnetMask = a, IPv4Address.IsSubNetMaskValid); }
        }

        public string GatewayAddress
        {
            get { return Settings.GatewayAddress.Text; }
            // A gateway whose value is all zeros (AsUINT == 0) is accepted without
            // IsGateAddressValid, so leaving the gateway unset is not an error.
            set { SetAddress(value, a => Settings.GatewayAddress = a, a => a.AsUINT == 0 || IPv4Address.IsGateAddressValid(a)); }
        }

        public IEnumerable<LinkOptionType> LinkOptions
        {
            get { return Enum.GetValues(typeof(LinkOptionType)).Cast<LinkOptionType>(); }
        }

        public LinkOptionType LinkOption
        {
            get { return Settings.LinkOption; }
            // Unlike the enable switches, this setter and ControllerName's write without calling
            // Changed, so the feature ID is not recalculated.
            set { Settings.LinkOption = value; }
        }

        public string ControllerName
        {
            get { return Settings.ControllerName; }
            set { Settings.ControllerName = value; }
        }

        public bool CveEnabled
        {
            get { return Settings.CveEnabled; }
            // Changed(value) sets tracking only when the switch goes on; turning it off leaves
            // trackCveLveEnabling as it was.
            set { Settings.CveEnabled = value; Changed(value); }
        }

        public bool LveEnabled
        {
            get { return Settings.LveEnabled; }
            set { Settings.LveEnabled = value; Changed(value); }
        }

        public TextVM ErrorText
        {
            get { return _errorText; }
            private set { Set(() => ErrorText, ref _errorText, value); }
        }

        public ICommand SendCommand
        {
            get { return RootVM.DeviceVM.SendNetworkCommand; }
        }

        public ICommand ImportCommand
        {
            get { return RootVM.DeviceVM.ImportNetworkCommand; }
        }

        /// <summary>Takes the controller's network settings into the project and shows them.</summary>
        public void ExternalUpdateNetworkSettings()
        {
            RootVM.DeviceVM.OnImportNetwork();
            trackCveLveEnabling = false;
            // An empty property name tells WPF bindings that every property changed, so all fields
            // re-read the imported settings.
            RaisePropertyChanged(string.Empty);
        }

        private void SetAddress(string text, Action<IPv4Address> set, Func<IPv4Address, bool> isValid)
        {
            var address = new IPv4Address();
            try
            {
                // An unparsable string makes the Text setter throw; the catch turns that into a
                // null address instead of letting the exception reach the binding.
                address.Text = (text ?? string.Empty).Trim();
            }
            catch (Exception)
            {
                address = null;
            }
            // isValid runs only on an address that parsed.
            if (address == null || !isValid(address))
            {
                ErrorText = TextVM.FromTextKey(TextKey.INVALID_IP_ADDRESS_STRING);
                return;
            }
            // ErrorText is shared by all three address fields, so a valid entry in one field also
            // clears an error left by another.
            ErrorText = null;
            set(address);
        }

        private void Changed(bool cveLveTurnedOn = false)
        {
            if (cveLveTurnedOn)
            {
                trackCveLveEnabling = true;
            }
            // Runs on every call, including when a switch is turned off.
            _project.FeatureIDRecalculate();
        }
    }
}
