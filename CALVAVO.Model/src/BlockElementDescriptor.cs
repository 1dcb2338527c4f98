namespace CALVAVO.Model
{
    #region Using Directives

    using System.Collections.Generic;
    using CALVAVO.Model.Property;

    #endregion

    /// <summary>
    /// Describes a kind of logic or function block the user can add to a functional page: its
    /// element type, the prefix its names are numbered from and the nodes a new one gets.
    /// </summary>
    public class BlockElementDescriptor : ElementDescriptor
    {
        #region Fields

        private static readonly List<BlockElementDescriptor> _All = new List<BlockElementDescriptor>
        {
            new BlockElementDescriptor(ElementType.OR, "OR", Constants.MAXIMUM_INPUT_NODE_CONNECTIONS, PropertyType.InputNodePrimary),
            new BlockElementDescriptor(ElementType.NAND, "NAND", Constants.MAXIMUM_INPUT_NODE_CONNECTIONS, PropertyType.InputNodePrimary),
            new BlockElementDescriptor(ElementType.NOR, "NOR", Constants.MAXIMUM_INPUT_NODE_CONNECTIONS, PropertyType.InputNodePrimary),
            new BlockElementDescriptor(ElementType.XOR, "XOR", 2, PropertyType.InputNodePrimary),
            new BlockElementDescriptor(ElementType.NOT, "NOT", 1, PropertyType.InputNodePrimary),
            new BlockElementDescriptor(ElementType.DELAY, "DLY", 1, PropertyType.InputNodePrimary, PropertyType.InputNodeCancelDelay),
            new BlockElementDescriptor(ElementType.OneShot, "OS", 1, PropertyType.InputNodePrimary),
            new BlockElementDescriptor(ElementType.LRT, "LR", 1, PropertyType.InputNodePrimary, PropertyType.InputNodeLatchReset),
            new BlockElementDescriptor(ElementType.Mutting, "BP", 1, PropertyType.InputNodePrimary, PropertyType.InputNodeBypass),
            new BlockElementDescriptor(ElementType.MutingB, "MU", 1, PropertyType.InputNodePrimary, PropertyType.MutePair1, PropertyType.MutePair2, PropertyType.InputNodeMuteEnable),
            new BlockElementDescriptor(ElementType.E_Device, "ED", 1, PropertyType.InputNodeEnablingDevice, PropertyType.InputNodeJog),
            new BlockElementDescriptor(ElementType.TH, "TH", 1, PropertyType.InputNodeTHC)
        };

        private readonly PropertyType[] _InputNodes;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The first input node takes up to primaryConnections signals, every other one a single
        /// signal; each block has one primary output node.
        /// </summary>
        private BlockElementDescriptor(ElementType elementType, string namePrefix, int primaryConnections, params PropertyType[] inputNodes)
            : base(elementType)
        {
            NamePrefix = namePrefix;
            PrimaryConnections = primaryConnections;
            _InputNodes = inputNodes;
        }

        #endregion Constructors

        #region Properties

        /// <summary>The kinds of block, in the order they are offered.</summary>
        public static IEnumerable<BlockElementDescriptor> All
        {
            get { return _All; }
        }

        public CategoryType Category
        {
            get { return CategoryType.FunctionBlock; }
        }

        /// <summary>The stem new names are numbered from, e.g. "OR" for OR1, OR2.</summary>
        public string NamePrefix { get; private set; }

        /// <summary>How many signals the first input node takes.</summary>
        public int PrimaryConnections { get; private set; }

        /// <summary>The types of the input nodes a new block gets, in order.</summary>
        public IEnumerable<PropertyType> InputNodes
        {
            get { return _InputNodes; }
        }

        #endregion Properties
    }
}
