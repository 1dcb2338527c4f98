/*
 * Describes the module kinds in a fixed table and builds the modules of a project from it. A
 * Module holds no descriptor of its own: each read looks one up by the value of its ModuleType
 * property, so changing that property changes what the module reports. Its input terminals,
 * however, are created once in the constructor from the descriptor at that moment.
 * CreateDefaultProperties produces the starting property set whose ModuleType choice the Module
 * constructor requires, and Project is set from inside the assembly when the module joins a
 * project.
 */
namespace CALVAVO.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Device;
    using CALVAVO.Model.Property;
    using CALVAVO.Model.Terminals;

    #endregion

    /// <summary>
    /// What the program knows of one kind of module: its controller family (MasterId), whether it
    /// is a controller, how many input terminals and safety outputs it has, and its features.
    /// </summary>
    public class ModuleDescriptor
    {
        #region Fields

        /// <summary>
        /// Columns are type, MasterId, IsController, InputTerminals, SafetyOutputs and HasEthernet;
        /// display and ISD flags come from the initializers. For example, SC10_2roe is family 4, a
        /// controller with 10 input terminals, 2 safety outputs and Ethernet. Lookup takes the
        /// first entry for a type, so a later duplicate would never be found.
        /// </summary>
        private static readonly List<ModuleDescriptor> _All = new List<ModuleDescriptor>
        {
            new ModuleDescriptor(ModuleType.SC26_2,         2, true,  26, 2, false),
            new ModuleDescriptor(ModuleType.SC26_2d,        2, true,  26, 2, false) { HasDisplay = true },
            new ModuleDescriptor(ModuleType.SC26_2e,        2, true,  26, 2, true),
            new ModuleDescriptor(ModuleType.SC26_2de,       2, true,  26, 2, true) { HasDisplay = true },
            new ModuleDescriptor(ModuleType.SC26_2ISDd,     2, true,  26, 2, true) { HasDisplay = true, HasIsd = true },
            new ModuleDescriptor(ModuleType.SC10_2ro,       4, true,  10, 2, false),
            new ModuleDescriptor(ModuleType.SC10_2roe,      4, true,  10, 2, true),
            new ModuleDescriptor(ModuleType.XS8si,          2, false, 8,  0, false),
            new ModuleDescriptor(ModuleType.XS16si,         2, false, 16, 0, false),
            new ModuleDescriptor(ModuleType.XS8ni,          2, false, 8,  0, false),
            new ModuleDescriptor(ModuleType.XS2so,          2, false, 0,  2, false),
            new ModuleDescriptor(ModuleType.XS4so,          2, false, 0,  4, false),
            new ModuleDescriptor(ModuleType.XS1ro,          2, false, 0,  1, false),
            new ModuleDescriptor(ModuleType.XS2ro,          2, false, 0,  2, false),
            new ModuleDescriptor(ModuleType.SCeCAT,         2, false, 0,  0, true)
        };

        #endregion Fields

        #region Constructors

        private ModuleDescriptor(ModuleType moduleType, int masterId, bool isController, int inputTerminals, int safetyOutputs, bool hasEthernet)
        {
            ModuleType = moduleType;
            MasterId = masterId;
            IsController = isController;
            InputTerminals = inputTerminals;
            SafetyOutputs = safetyOutputs;
            HasEthernet = hasEthernet;
        }

        #endregion Constructors

        #region Properties

        public static IEnumerable<ModuleDescriptor> All
        {
            get { return _All; }
        }

        public ModuleType ModuleType { get; private set; }

        /// <summary>The controller family; 2 for the 26-terminal controllers, 4 for the 10-terminal ones.</summary>
        public int MasterId { get; private set; }

        public bool IsController { get; private set; }

        public int InputTerminals { get; private set; }

        public int SafetyOutputs { get; private set; }

        public bool HasEthernet { get; private set; }

        public bool HasDisplay { get; private set; }

        /// <summary>The controller has ISD chains.</summary>
        public bool HasIsd { get; private set; }

        /// <summary>A controller whose family has expansion modules.</summary>
        public bool IsExpandable
        {
            // Scans the whole table for a non-controller of the same family. SC26_2 has MasterId
            // 2, like the XS modules, so it is expandable; SC10_2ro has MasterId 4 and no
            // expansion module has 4, so it is not.
            get { return IsController && _All.Any(d => !d.IsController && d.MasterId == MasterId); }
        }

        #endregion Properties

        #region Methods

        public static ModuleDescriptor Lookup(ModuleType moduleType)
        {
            // An unknown type throws instead of returning null, so Module.Descriptor and
            // ModuleType never see null.
            ModuleDescriptor descriptor = _All.FirstOrDefault(d => d.ModuleType == moduleType);
            if (descriptor == null)
            {
                throw new ArgumentOutOfRangeException("moduleType", moduleType, "No descriptor for this module type");
            }
            return descriptor;
        }

        /// <summary>The properties a new module of this kind starts with.</summary>
        public Owner CreateDefaultProperties()
        {
            // The ModuleType choice list offers only this descriptor's own type, so setting any
            // other type on it throws; a fresh set is built on each call, so modules never share
            // property objects.
            return new Owner(
                new ChoiceList<ModuleType>(PropertyType.ModuleType, new[] { ModuleType }, ModuleType),
                new Property.Boolean(PropertyType.DisableTestPulse, false));
        }

        #endregion Methods
    }

    /// <summary>A module in a slot of the project; the controller is in slot 0.</summary>
    public class Module : IModuleDescriptor
    {
        #region Fields

        private readonly List<Terminal> _Terminals = new List<Terminal>();

        #endregion Fields

        #region Constructors

        public Module(int slotNumber, Owner properties)
        {
            // The type is checked up front because Descriptor and the terminal count below both
            // read it.
            if (properties == null || properties.ModuleType == null)
            {
                throw new ArgumentException("A module's properties name its module type", "properties");
            }
            SlotNumber = slotNumber;
            Properties = properties;
            // Terminals are numbered from 1 to InputTerminals: SC26_2 gets 1 to 26, and an
            // output-only XS2so gets none. They are not rebuilt if the type or Properties change
            // later.
            for (int number = 1; number <= Descriptor.InputTerminals; number++)
            {
                _Terminals.Add(new Terminal(this, number));
            }
        }

        #endregion Constructors

        #region Properties

        public int SlotNumber { get; private set; }

        /// <summary>The project whose Modules hold this module; null while it is in none.</summary>
        public Project Project { get; internal set; }

        /// <summary>
        /// Descriptor and ModuleType follow whatever set is assigned here; Terminals do not.
        /// </summary>
        public Owner Properties { get; set; }

        /// <summary>The kind its ModuleType property names: a controller changes with the project's features.</summary>
        public ModuleDescriptor Descriptor
        {
            // Looked up on every read, never cached.
            get { return ModuleDescriptor.Lookup(Properties.ModuleType.Value); }
        }

        public ModuleType ModuleType
        {
            get { return Descriptor.ModuleType; }
        }

        public IList<Terminal> Terminals
        {
            get { return _Terminals; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gives the same descriptor as the Descriptor property, for callers that work through
        /// IModuleDescriptor.
        /// </summary>
        public ModuleDescriptor GetModuleDescriptor()
        {
            return Descriptor;
        }

        #endregion Methods
    }
}
