namespace CALVAVO.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion

    /// <summary>
    /// Describes a kind of input the user can add to a module: its element type, whether it is a
    /// safety input, the prefix its names are numbered from and the circuits it can be wired in
    /// (a new one takes the first that fits the module's free terminals; an ISD device has none).
    /// </summary>
    public class PhysicalElementDescriptor : ElementDescriptor
    {
        #region Fields

        private static readonly string[] _TerminalCounts = { "One", "Two", "Three", "Four", "Five" };

        private static readonly List<PhysicalElementDescriptor> _All = new List<PhysicalElementDescriptor>
        {
            new PhysicalElementDescriptor(ElementType.EmergencyStop, true, "ES", CircuitType.TwoNc, CircuitType.OneC, CircuitType.ThreeNc),
            new PhysicalElementDescriptor(ElementType.GuardSwitch, true, "GS", CircuitType.TwoNc, CircuitType.TwoNcNo, CircuitType.OneC),
            new PhysicalElementDescriptor(ElementType.LightCurtain, true, "LC", CircuitType.TwoCSsd, CircuitType.TwoNc),
            new PhysicalElementDescriptor(ElementType.TwoHandController, true, "TC", CircuitType.FourNcNoNcNo, CircuitType.TwoNo),
            new PhysicalElementDescriptor(ElementType.SafetyMat, true, "SM", CircuitType.FourNc),
            new PhysicalElementDescriptor(ElementType.RobotOrPlcSignal, true, "RP", CircuitType.TwoNc, CircuitType.OneC),
            new PhysicalElementDescriptor(ElementType.EnableDevice, true, "ED", CircuitType.TwoNc, CircuitType.ThreeNc),
            new PhysicalElementDescriptor(ElementType.MutingSystem, true, "MS", CircuitType.TwoNo, CircuitType.TwoNcNo),
            new PhysicalElementDescriptor(ElementType.ButtonBox, true, "BP", CircuitType.TwoNcNo, CircuitType.TwoNo),
            new PhysicalElementDescriptor(ElementType.ISD, true, "ISD"),
            new PhysicalElementDescriptor(ElementType.ConveyorDisruptor, false, "CD", CircuitType.OneC),
            new PhysicalElementDescriptor(ElementType.MagnetRelease, false, "MR", CircuitType.OneC),
            new PhysicalElementDescriptor(ElementType.TensionElectromagnet, false, "ME", CircuitType.OneC)
        };

        private readonly CircuitType[] _Circuits;

        #endregion Fields

        #region Constructors

        private PhysicalElementDescriptor(ElementType elementType, bool isSafety, string namePrefix, params CircuitType[] circuits)
            : base(elementType)
        {
            IsSafety = isSafety;
            NamePrefix = namePrefix;
            _Circuits = circuits;
        }

        #endregion Constructors

        #region Properties

        /// <summary>The kinds of input, safety inputs first, in the order they are offered.</summary>
        public static IEnumerable<PhysicalElementDescriptor> All
        {
            get { return _All; }
        }

        /// <summary>True for a safety input, false for a non-safety one.</summary>
        public bool IsSafety { get; private set; }

        /// <summary>The stem new names are numbered from, e.g. "ES" for ES1, ES2.</summary>
        public string NamePrefix { get; private set; }

        public IEnumerable<CircuitType> Circuits
        {
            get { return _Circuits; }
        }

        /// <summary>The fewest terminals one of these inputs can be wired with.</summary>
        public int FewestTerminals
        {
            get { return _Circuits.Select(c => TerminalCount(c)).DefaultIfEmpty(0).Min(); }
        }

        #endregion Properties

        #region Methods

        /// <summary>How many terminals an input circuit takes, as its name counts them (TwoNc: 2).</summary>
        public static int TerminalCount(CircuitType circuit)
        {
            return Array.FindIndex(_TerminalCounts, count => circuit.ToString().StartsWith(count)) + 1;
        }

        #endregion Methods
    }
}
