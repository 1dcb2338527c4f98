namespace CALVAVO.ViewModel.IndustrialEthernet
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using CALVAVO.Language;
    using CALVAVO.Model;
    using CALVAVO.ViewModel.Command;
    using CALVAVO.ViewModel.Messages;
    using CALVAVO.ViewModel.Text;

    /// <summary>
    /// The Industrial Ethernet tab (RootVM.IE): a project's virtual status outputs and virtual
    /// inputs as each protocol addresses them, the protocol shown (kept in the settings'
    /// LastEthernetProtocol) and the exports for the PLC programs. The tab shows while the
    /// project's Ethernet is enabled.
    /// </summary>
    public class IndustrialEthernetVM : ViewModelBase
    {
        public const string PROTOCOL_EIP = "EtherNet/IP";
        public const string PROTOCOL_MODBUS = "Modbus/TCP";
        public const string PROTOCOL_PCCC = "PCCC";
        public const string PROTOCOL_PROFINET = "PROFINET";
        public const string PROTOCOL_ETHERCAT = "EtherCAT";

        private readonly Project _project;
        private string _CurrentProtocol;
        private bool _ShowExplicit;
        private string _ControllerName;
        private int _ExportInstance;
        private string _ProfinetAddress = "0";
        private string _IsdAddress = "48";
        private string _IsdOutputAddress = "0";
        private bool _EightIsdChains;
        private StandardCommand _ExportCsvCommand;
        private StandardCommand _ExportL5XCommand;
        private StandardCommand _ExportProfinetCommand;

        public IndustrialEthernetVM(Project project)
        {
            _project = project;
            EIPAssemblies = new EIPAssembliesVM(project);
            Modbus = new ModbusVM(project);
            PCCC = new PCCCVM(project);
            Profinet = new ProfinetVM(project);
            Inputs = new VirtualInputsVM(project);

            string name = project.EthernetProperties.EthernetSettings.ControllerName;
            _ControllerName = string.IsNullOrEmpty(name) ? "SafetyController" : name;
            string last = RootVM.RecentFileProvider.LastEthernetProtocol;
            _CurrentProtocol = Protocols.Contains(last) ? last : PROTOCOL_EIP;

            MessengerInstance.Register<ModelUpdatedMessage>(this, m =>
            {
                RaisePropertyChanged(() => IsEthernetEnabled);
                RaisePropertyChanged(() => Protocols);
            });
        }

        #region Tables

        public EIPAssembliesVM EIPAssemblies { get; private set; }

        public ModbusVM Modbus { get; private set; }

        public PCCCVM PCCC { get; private set; }

        /// <summary>The Profinet map, which EtherCAT shows too.</summary>
        public ProfinetVM Profinet { get; private set; }

        public VirtualInputsVM Inputs { get; private set; }

        public bool IsEthernetEnabled
        {
            get { return _project.IsEthernetEnabled; }
        }

        /// <summary>The protocols the tab shows; EtherCAT where the project has its module.</summary>
        public IEnumerable<string> Protocols
        {
            get
            {
                var protocols = new List<string> { PROTOCOL_EIP, PROTOCOL_MODBUS, PROTOCOL_PCCC, PROTOCOL_PROFINET };
                if (_project.IsEthercatAdded)
                {
                    protocols.Add(PROTOCOL_ETHERCAT);
                }
                return protocols;
            }
        }

        /// <summary>The protocol shown; the settings keep it for the next project.</summary>
        public string CurrentProtocol
        {
            get { return _CurrentProtocol; }
            set
            {
                if (Set(() => CurrentProtocol, ref _CurrentProtocol, value))
                {
                    RootVM.RecentFileProvider.LastEthernetProtocol = value;
                }
            }
        }

        /// <summary>EtherNet/IP shows its explicit-message view instead of the assemblies.</summary>
        public bool ShowExplicit
        {
            get { return _ShowExplicit; }
            set { Set(() => ShowExplicit, ref _ShowExplicit, value); }
        }

        #endregion Tables

        #region Exports

        /// <summary>The name the PLC gives the controller; the exports' tags start with it.</summary>
        public string ControllerName
        {
            get { return _ControllerName; }
            set { Set(() => ControllerName, ref _ControllerName, value); }
        }

        /// <summary>The EtherNet/IP connections the exports describe.</summary>
        public IEnumerable<InstanceInfo> Instances
        {
            get { return InstanceInfos.All; }
        }

        /// <summary>The place of the connection exported in Instances (the export id).</summary>
        public int ExportInstance
        {
            get { return _ExportInstance; }
            set { Set(() => ExportInstance, ref _ExportInstance, value); }
        }

        /// <summary>The PLC input byte where the Profinet map starts.</summary>
        public string ProfinetAddress
        {
            get { return _ProfinetAddress; }
            set { Set(() => ProfinetAddress, ref _ProfinetAddress, value); }
        }

        /// <summary>The PLC input byte where the Profinet ISD data starts.</summary>
        public string IsdAddress
        {
            get { return _IsdAddress; }
            set { Set(() => IsdAddress, ref _IsdAddress, value); }
        }

        /// <summary>The PLC output byte where the Profinet ISD requests start (eight chains).</summary>
        public string IsdOutputAddress
        {
            get { return _IsdOutputAddress; }
            set { Set(() => IsdOutputAddress, ref _IsdOutputAddress, value); }
        }

        /// <summary>The Profinet ISD data of all eight chains, instead of chains 1-4.</summary>
        public bool EightIsdChains
        {
            get { return _EightIsdChains; }
            set { Set(() => EightIsdChains, ref _EightIsdChains, value); }
        }

        /// <summary>
        /// Writes the tag comments of the connection for RSLogix's CSV import: the input tag's
        /// virtual status outputs, then its ISD data and the output tag's ISD requests where the
        /// connection has them.
        /// </summary>
        public StandardCommand ExportCsvCommand
        {
            get
            {
                if (_ExportCsvCommand == null)
                {
                    _ExportCsvCommand = new StandardCommand(() =>
                    {
                        FileInfo file = AskFile(".csv", "CSV (*.csv)|*.csv");
                        if (file == null)
                        {
                            return;
                        }
                        string dataType = "AB:ETHERNET_MODULE_INT_" + InstanceInfos.GetInfo(_ExportInstance).InputSize + "Bytes:I:0";
                        List<string> lines = EIPAssemblies.ExportData(_ControllerName, dataType, _ExportInstance);
                        lines.AddRange(EIPAssemblies.ExportIsdData(_ControllerName, dataType, _ExportInstance) ?? new List<string>());
                        lines.AddRange(EIPAssemblies.ExportInputIsdData(_ControllerName, _ExportInstance) ?? new List<string>());
                        File.WriteAllLines(file.FullName, lines);
                    }) { Label = new KeyTextVM(TextKey.BUTTON_EXPORT_REGISTERS) };
                }
                return _ExportCsvCommand;
            }
        }

        /// <summary>Writes the connection as an RSLogix 5000 module (L5X).</summary>
        public StandardCommand ExportL5XCommand
        {
            get
            {
                if (_ExportL5XCommand == null)
                {
                    _ExportL5XCommand = new StandardCommand(() =>
                    {
                        FileInfo file = AskFile(".L5X", "L5X (*.L5X)|*.L5X");
                        if (file != null)
                        {
                            using (XmlWriter writer = XmlWriter.Create(file.FullName, new XmlWriterSettings { Indent = true }))
                            {
                                EIPAssemblies.ExportXML(writer, _ExportInstance, InstanceInfos.GetInfo(_ExportInstance), Inputs, _ControllerName);
                            }
                        }
                    }) { Label = new KeyTextVM(TextKey.EXPORT_ETHERNET_ASSEMBLIES_DIALOG_HEADER) };
                }
                return _ExportL5XCommand;
            }
        }

        /// <summary>
        /// Writes the Profinet map as a PLC tag table (XML): a tag per output placed, and the ISD
        /// chains' data where the project has ISD. The eight-chain data lies from IsdAddress on:
        /// the acknowledges and device data (24 bytes), the chains (8 x 32 bytes), then the
        /// detected devices; its requests lie at IsdOutputAddress.
        /// </summary>
        public StandardCommand ExportProfinetCommand
        {
            get
            {
                if (_ExportProfinetCommand == null)
                {
                    _ExportProfinetCommand = new StandardCommand(() =>
                    {
                        FileInfo file = AskFile(".xml", "XML (*.xml)|*.xml");
                        if (file == null)
                        {
                            return;
                        }
                        using (XmlWriter writer = XmlWriter.Create(file.FullName, new XmlWriterSettings { Indent = true }))
                        {
                            writer.WriteStartElement("Tagtable");
                            writer.WriteAttributeString("name", _ControllerName);
                            Profinet.ExportDataAsXML(writer, _ControllerName, _ProfinetAddress);
                            int isd;
                            if (_project.HasISDInput() && _EightIsdChains && int.TryParse(_IsdAddress, out isd))
                            {
                                Profinet.ExportIsdRequestsAsXml(writer, _ControllerName, _IsdOutputAddress);
                                Profinet.ExportIsdResponsesAsXml(writer, _ControllerName, _IsdAddress);
                                Profinet.ExportIsdEightChainsAsXml(writer, _ControllerName, (isd + 24).ToString());
                                Profinet.ExportIsdDetectedDevicesAsXml(writer, _ControllerName, (isd + 24 + 8 * 32).ToString());
                            }
                            else if (_project.HasISDInput())
                            {
                                Profinet.ExportDataIsdAsXml(writer, _ControllerName, _IsdAddress);
                            }
                            writer.WriteEndElement();
                        }
                    }) { Label = new KeyTextVM(TextKey.EXPORT_PROFINET_DIALOG_HEADER) };
                }
                return _ExportProfinetCommand;
            }
        }

        private FileInfo AskFile(string extension, string filter)
        {
            return RootVM.DialogProvider.GetSaveFile(RootVM.RecentFileProvider.LastDirectory, _ControllerName + extension, filter);
        }

        #endregion Exports

        /// <summary>Stops the tables and cells from following the model.</summary>
        public override void Cleanup()
        {
            foreach (ViewModelBase table in new ViewModelBase[] { EIPAssemblies, Modbus, PCCC, Profinet, Inputs }.Concat(Profinet.ProfinetLocations))
            {
                table.Cleanup();
            }
            base.Cleanup();
        }
    }
}
