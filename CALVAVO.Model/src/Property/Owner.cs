namespace CALVAVO.Model.Property
{
    #region Using Directives

    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Device;
    using CALVAVO.Model.Property.Enumerations;

    #endregion

    /// <summary>
    /// The set of properties of one element, module, project or network setup; it holds at most one
    /// property of each PropertyType, and a typed accessor gives null where the property is absent.
    /// </summary>
    public partial class Owner : IEnumerable<Base>
    {
        #region Fields

        private readonly List<Base> _Properties = new List<Base>();

        #endregion Fields

        #region Constructors

        public Owner(IEnumerable<Base> properties)
        {
            foreach (Base property in properties)
            {
                Add(property);
            }
        }

        public Owner(params Base[] properties) : this((IEnumerable<Base>)properties)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>The element these properties belong to; null for modules, projects and networks.</summary>
        public Element.Base Parent { get; internal set; }

        public TextString Name { get { return Find<TextString>(PropertyType.Name); } }

        public TextString Note { get { return Find<TextString>(PropertyType.Note); } }

        public ModuleReference Module { get { return Find<ModuleReference>(PropertyType.Module); } }

        public ChoiceList<ModuleType> ModuleType { get { return Find<ChoiceList<ModuleType>>(PropertyType.ModuleType); } }

        public Circuit Circuit { get { return Find<Circuit>(PropertyType.Circuit); } }

        public Delay Delay { get { return Find<Delay>(PropertyType.DELAY); } }

        public ChoiceList<InputClassType> InputClass { get { return Find<ChoiceList<InputClassType>>(PropertyType.InputClass); } }

        public Boolean EnableStartupTest { get { return Find<Boolean>(PropertyType.EnableStartupTest); } }

        public Boolean DisableTestPulse { get { return Find<Boolean>(PropertyType.DisableTestPulse); } }

        public Boolean IsSingleSignalInitiation { get { return Find<Boolean>(PropertyType.IsSingleSignalInitiation); } }

        public Boolean IsPressDualPressure { get { return Find<Boolean>(PropertyType.IsPressDualPressure); } }

        public Integer VirtualStatusOutputNumber { get { return Find<Integer>(PropertyType.VirtualStatusOutputNumber); } }

        public Integer VirtualResetBitIndex { get { return Find<Integer>(PropertyType.VirtualResetBitIndex); } }

        /// <summary>The bit a virtual non-safety input takes in the data sent to the controller.</summary>
        public Integer VirtualInputBitIndex { get { return Find<Integer>(PropertyType.VirtualInputBitIndex); } }

        public Location MasterLocation { get { return Find<Location>(PropertyType.MasterLocation); } }

        public InputNode InputNodePrimary { get { return Find<InputNode>(PropertyType.InputNodePrimary); } }

        public OutputNode OutputNodePrimary { get { return Find<OutputNode>(PropertyType.OutputNodePrimary); } }

        public TextString ProjectName { get { return Find<TextString>(PropertyType.ProjectName); } }

        public TextString ConfigurationName { get { return Find<TextString>(PropertyType.ConfigurationName); } }

        public TextString Author { get { return Find<TextString>(PropertyType.Author); } }

        public EthernetSettings EthernetSettings { get { return Find<EthernetSettings>(PropertyType.EthernetSettings); } }

        public ModbusSettings ModbusSettings { get { return Find<ModbusSettings>(PropertyType.ModbusSettings); } }

        public EIPPCCCSettings EIPPCCCSettings { get { return Find<EIPPCCCSettings>(PropertyType.EIPPCCCSettings); } }

        public ActuationCode ActuationCode { get { return Find<ActuationCode>(PropertyType.ActuationCode); } }

        public NetworkTimeout NetworkTimeout { get { return Find<NetworkTimeout>(PropertyType.NetworkTimeout); } }

        public Boolean ProfinetEnabled { get { return Find<Boolean>(PropertyType.ProfinetEnabled); } }

        public Boolean EthercatEnabled { get { return Find<Boolean>(PropertyType.EthercatEnabled); } }

        /// <summary>Whether expansion modules can be added to the controller; null when not held.</summary>
        public Boolean IsExpandable { get { return Find<Boolean>(PropertyType.IsExpandable); } }

        /// <summary>Where a virtual status output stands in the Profinet map; null when not held.</summary>
        public Selections.ProfinetLocation.ProfinetLocationSelection ProfinetLocation { get { return Find<Selections.ProfinetLocation.ProfinetLocationSelection>(PropertyType.ProfinetLocation); } }

        /// <summary>The element whose state a virtual status output sends; null when not held.</summary>
        public Selections.InputSelector InputSelector { get { return Find<Selections.InputSelector>(PropertyType.InputSelector); } }

        #endregion Properties

        #region Methods

        /// <summary>Adds a property, taking the place of one of the same type.</summary>
        public void Add(Base property)
        {
            _Properties.RemoveAll(p => p.Type == property.Type);
            property.Owner = this;
            _Properties.Add(property);
        }

        /// <summary>The property of that type, or null when absent or of another kind.</summary>
        public T Find<T>(PropertyType type) where T : Base
        {
            return _Properties.FirstOrDefault(p => p.Type == type) as T;
        }

        /// <summary>A new owner with a copy of every property; the copy has no parent element.</summary>
        public Owner CreateCopy()
        {
            return new Owner(_Properties.Select(p => p.CreateCopy()));
        }

        /// <summary>True when both hold the same property types with matching values.</summary>
        public bool DoesValueMatch(Owner other)
        {
            return other != null && other._Properties.Count == _Properties.Count
                && _Properties.All(p => p.DoesValueMatch(other._Properties.FirstOrDefault(o => o.Type == p.Type)));
        }

        public IEnumerator<Base> GetEnumerator()
        {
            return _Properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion Methods
    }
}
