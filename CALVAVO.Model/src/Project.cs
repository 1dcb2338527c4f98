namespace CALVAVO.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using CALVAVO.Common.Collections;
    using CALVAVO.Device;
    using CALVAVO.Model.Element;
    using CALVAVO.Model.Functional;
    using CALVAVO.Model.Property;
    using CALVAVO.Model.Property.Enumerations;

    #endregion

    /// <summary>
    /// One safety controller configuration: the modules from the controller in slot 0 on, the
    /// elements on them, the functional pages and connections, and the project and network
    /// properties.
    /// </summary>
    public partial class Project
    {
        #region Constants

        /// <summary>Number of ISD chains a controller has.</summary>
        public const int ISD_CHAINS = 8;

        #endregion Constants

        #region Fields

        private readonly BulkObservableCollection<Module> _Modules = new BulkObservableCollection<Module>();
        private readonly ObservableCollection<Input> _Inputs = new ObservableCollection<Input>();
        private readonly ObservableCollection<SafetyOutput> _SafetyOutputs = new ObservableCollection<SafetyOutput>();
        private readonly ObservableCollection<StatusOutput> _StatusOutputs = new ObservableCollection<StatusOutput>();
        private readonly ObservableCollection<VirtualStatusOutput> _VirtualStatusOutputs = new ObservableCollection<VirtualStatusOutput>();
        private readonly ObservableCollection<VirtualNonSafetyInput> _VirtualNonSafetyInputs = new ObservableCollection<VirtualNonSafetyInput>();
        private readonly ObservableCollection<Block> _FunctionBlocks = new ObservableCollection<Block>();
        private readonly ObservableCollection<Page> _FunctionalPages = new ObservableCollection<Page>();
        private readonly ObservableCollection<Connection> _FunctionalConnections = new ObservableCollection<Connection>();
        private readonly List<ISDInput>[] _ISDInputsArr = Enumerable.Range(0, ISD_CHAINS).Select(i => new List<ISDInput>()).ToArray();
        private readonly List<ISDInput>[] _ISDInputsArrAuto = Enumerable.Range(0, ISD_CHAINS).Select(i => new List<ISDInput>()).ToArray();
        private readonly List<string> _ISDDeviceNames = Enumerable.Repeat(string.Empty, ISD_CHAINS).ToList();
        private readonly int _MasterId;
        private Owner _ProjectProperties;
        private int _FeatureID;

        #endregion Fields

        #region Constructors

        public Project(Owner initialProjectProperties, Owner initialControllerProperties, Owner initialEthernetProperties, bool autoCreateSafetyOutputs, int masterId)
        {
            if (initialProjectProperties == null)
            {
                throw new ArgumentNullException("initialProjectProperties");
            }
            if (initialEthernetProperties == null)
            {
                throw new ArgumentNullException("initialEthernetProperties");
            }
            EthernetProperties = initialEthernetProperties;
            ProjectProperties = initialProjectProperties;
            _MasterId = masterId;

            var controller = new Module(0, initialControllerProperties);
            if (!controller.Descriptor.IsController || controller.Descriptor.MasterId != masterId)
            {
                throw new ArgumentException("Slot 0 takes a controller of family " + masterId, "initialControllerProperties");
            }
            _Modules.Add(controller);
            ShowControllerFeatures();
            WatchFunctionalCollections();
            WatchModules();
            _FunctionalPages.Add(new Page(1));

            if (autoCreateSafetyOutputs)
            {
                AddDefaultSafetyOutputs(controller);
            }
            FeatureIDRecalculate();
        }

        #endregion Constructors

        #region Properties

        /// <summary>The project properties a new project starts with: empty names, author and note.</summary>
        public static Owner DefaultProjectProperties
        {
            get
            {
                return new Owner(
                    new TextString(PropertyType.ProjectName, string.Empty),
                    new TextString(PropertyType.ConfigurationName, string.Empty),
                    new TextString(PropertyType.Author, string.Empty),
                    new Property.TextStrings.Note(string.Empty));
            }
        }

        /// <summary>The network settings a new project starts with: Ethernet off, default addresses.</summary>
        public static Owner DefaultEthernetProperties
        {
            get
            {
                return new Owner(
                    new EthernetSettings(),
                    new ModbusSettings(),
                    new EIPPCCCSettings(),
                    new ActuationCode(0),
                    new NetworkTimeout(false, TimeSpan.FromMilliseconds(1000)),
                    new Property.Booleans.ProfinetEnabled(false),
                    new Property.Booleans.EthercatEnabled(false));
            }
        }

        /// <summary>
        /// The project properties. They hold the network properties' Profinet and EtherCAT switches
        /// themselves, one value in both (the .xsc keeps it with the network properties).
        /// </summary>
        public Owner ProjectProperties
        {
            get { return _ProjectProperties; }
            private set
            {
                foreach (Property.Base shared in EthernetProperties.Where(p => p.Type == PropertyType.ProfinetEnabled || p.Type == PropertyType.EthercatEnabled))
                {
                    value.Add(shared);
                }
                _ProjectProperties = value;
            }
        }

        public Owner EthernetProperties { get; private set; }

        public int MasterId
        {
            get { return _MasterId; }
        }

        public string ProjectName
        {
            get { return ProjectProperties.ProjectName.Value; }
            set { ProjectProperties.ProjectName.Value = value; }
        }

        public string ConfigurationName
        {
            get { return ProjectProperties.ConfigurationName.Value; }
            set { ProjectProperties.ConfigurationName.Value = value; }
        }

        public string Author
        {
            get { return ProjectProperties.Author.Value; }
            set { ProjectProperties.Author.Value = value; }
        }

        public BulkObservableCollection<Module> Modules { get { return _Modules; } }

        public ObservableCollection<Input> Inputs { get { return _Inputs; } }

        public ObservableCollection<SafetyOutput> SafetyOutputs { get { return _SafetyOutputs; } }

        public ObservableCollection<StatusOutput> StatusOutputs { get { return _StatusOutputs; } }

        public ObservableCollection<VirtualStatusOutput> VirtualStatusOutputs { get { return _VirtualStatusOutputs; } }

        public ObservableCollection<VirtualNonSafetyInput> VirtualNonSafetyInputs { get { return _VirtualNonSafetyInputs; } }

        public ObservableCollection<Block> FunctionBlocks { get { return _FunctionBlocks; } }

        public ObservableCollection<Page> FunctionalPages { get { return _FunctionalPages; } }

        public ObservableCollection<Connection> FunctionalConnections { get { return _FunctionalConnections; } }

        /// <summary>The devices on each ISD chain, as the controller reports them.</summary>
        public List<ISDInput>[] ISDInputsArr { get { return _ISDInputsArr; } }

        /// <summary>The devices on each ISD chain when the chains were configured automatically.</summary>
        public List<ISDInput>[] ISDInputsArrAuto { get { return _ISDInputsArrAuto; } }

        /// <summary>The name of each ISD chain's device list, one per chain; empty where unnamed.</summary>
        public List<string> ISDDeviceNames { get { return _ISDDeviceNames; } }

        /// <summary>The inputs that stand for ISD chains.</summary>
        public IEnumerable<Input> ISDInputs
        {
            get { return _Inputs.Where(i => i.Type == ElementType.ISD); }
        }

        /// <summary>Whether the ISD chains were configured automatically.</summary>
        public bool AutoConfig { get; set; }

        /// <summary>True when no further module can be added: set once a module added fills the project, and by the editor.</summary>
        public bool IsFull { get; set; }

        /// <summary>
        /// The lowest controller configuration format that holds this project: 7 with CVE or LVE on,
        /// 6 with virtual non-safety inputs (data both ways), 4 with Ethernet or virtual status
        /// outputs, else 1. Recalculated by FeatureIDRecalculate.
        /// </summary>
        public int FeatureID
        {
            get { return _FeatureID; }
        }

        /// <summary>Every element of the project, modules aside.</summary>
        public IEnumerable<Element.Base> Elements
        {
            get
            {
                return _Inputs.Cast<Element.Base>().Concat(_SafetyOutputs).Concat(_StatusOutputs)
                    .Concat(_VirtualStatusOutputs).Concat(_VirtualNonSafetyInputs).Concat(_FunctionBlocks);
            }
        }

        /// <summary>
        /// What keeps the project from being sent: element names used twice, and safety outputs
        /// that no connection drives.
        /// </summary>
        public IList<string> BuildErrors
        {
            get
            {
                var errors = Elements.GroupBy(e => e.FullName).Where(g => g.Count() > 1)
                    .Select(g => "Name used more than once: " + g.Key).ToList();
                errors.AddRange(_SafetyOutputs
                    .Where(o => !_FunctionalConnections.Any(c => c.Input.Owner == o.Properties))
                    .Select(o => "Safety output not controlled: " + o.FullName));
                return errors;
            }
        }

        public bool IsEthernetEnabled
        {
            get { return EthernetProperties.EthernetSettings.EthernetEnabled; }
        }

        public bool IsEthercatAdded
        {
            get { return _Modules.Any(m => m.ModuleType == ModuleType.SCeCAT); }
        }

        #endregion Properties

        #region Methods

        public bool HasISDInput()
        {
            return ISDInputs.Any() || _ISDInputsArr.Any(chain => chain.Count > 0);
        }

        public void FeatureIDRecalculate()
        {
            EthernetSettings settings = EthernetProperties.EthernetSettings;
            if (settings.CveEnabled || settings.LveEnabled)
            {
                _FeatureID = 7;
            }
            else if (_VirtualNonSafetyInputs.Count > 0)
            {
                _FeatureID = 6;
            }
            else if (settings.EthernetEnabled || _VirtualStatusOutputs.Count > 0)
            {
                _FeatureID = 4;
            }
            else
            {
                _FeatureID = 1;
            }
        }

        /// <summary>
        /// Takes the network settings given (a controller's) into the project's own, value by
        /// value, and recalculates the feature ID they bear on.
        /// </summary>
        public void UpdateEthernetProperties(Owner properties)
        {
            EthernetSettings from = properties.EthernetSettings, to = EthernetProperties.EthernetSettings;
            to.IPAddress = from.IPAddress;
            to.SubnetMask = from.SubnetMask;
            to.GatewayAddress = from.GatewayAddress;
            to.EthernetEnabled = from.EthernetEnabled;
            to.LinkOption = from.LinkOption;
            to.QuickSetIPFlag = from.QuickSetIPFlag;
            to.CveEnabled = from.CveEnabled;
            to.LveEnabled = from.LveEnabled;
            to.ControllerName = from.ControllerName;
            EthernetProperties.ModbusSettings.SwapCharacterBytes = properties.ModbusSettings.SwapCharacterBytes;
            EthernetProperties.ModbusSettings.NumericalFormat32Bit = properties.ModbusSettings.NumericalFormat32Bit;
            EthernetProperties.EIPPCCCSettings.SwapCharacterBytes = properties.EIPPCCCSettings.SwapCharacterBytes;
            EthernetProperties.EIPPCCCSettings.NumericalFormat32Bit = properties.EIPPCCCSettings.NumericalFormat32Bit;
            EthernetProperties.EIPPCCCSettings.StringLengthType = properties.EIPPCCCSettings.StringLengthType;
            EthernetProperties.ActuationCode.Value = properties.ActuationCode.Value;
            EthernetProperties.NetworkTimeout.Enabled = properties.NetworkTimeout.Enabled;
            EthernetProperties.NetworkTimeout.Value = properties.NetworkTimeout.Value;
            FeatureIDRecalculate();
        }

        /// <summary>The ISD chains live mode must watch: a bit per chain that has devices.</summary>
        public uint IsdChannelRequired()
        {
            uint channels = 0;
            for (int chain = 0; chain < _ISDInputsArr.Length; chain++)
            {
                if (_ISDInputsArr[chain].Count > 0)
                {
                    channels |= 1u << chain;
                }
            }
            return channels;
        }

        /// <summary>
        /// The properties of a safety output on the given module: name, module, circuit, delay,
        /// power-up mode, an input node taking several signals, and a place in the last column of
        /// the first page, below the outputs already made.
        /// </summary>
        public Owner CreateDefaultSafetyOutputProperties(Module module, string name)
        {
            return new Owner(
                new TextString(PropertyType.Name, name, "SO"),
                new ModuleReference(module),
                new Circuit(new[] { CircuitType.TwoC, CircuitType.OneC }, CircuitType.TwoC),
                new SafetyOutputDelay(TimeSpan.Zero, TimeSpan.FromSeconds(300), DelayType.NONE, TimeSpan.Zero),
                new PowerUpMode(PowerUpType.POWER_UP_NORMAL),
                new InputNodePrimary { MaximumConnections = Constants.MAXIMUM_INPUT_NODE_CONNECTIONS },
                new Location(new PageLocation(_FunctionalPages[0], _SafetyOutputs.Count * 2, Constants.FUNCTIONAL_DIAGRAM_COLUMNS - 1)));
        }

        #endregion Methods
    }
}
