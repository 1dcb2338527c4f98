namespace CALVAVO.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using CALVAVO.Model.Element;
    using CALVAVO.Model.Functional;
    using CALVAVO.Model.Property;
    using CALVAVO.Model.Query;
    using CALVAVO.Model.Terminals;

    #endregion

    /// <summary>
    /// The project's ties to its pages and connections: each page knows its project, and each
    /// connected node knows the nodes at the other end (OutputNode.Destinations,
    /// InputNode.Sources), kept in step with FunctionalPages and FunctionalConnections.
    /// </summary>
    public partial class Project
    {
        #region Fields

        /// <summary>The connections whose ends were told of them, so a Reset can undo them all.</summary>
        private readonly List<Connection> _AttachedConnections = new List<Connection>();

        #endregion Fields

        #region Properties

        /// <summary>
        /// How many more status outputs the project can take: an SC10 controller takes
        /// MAXIMUM_SC10_STATUS_OUTPUTS; otherwise each takes a free terminal of the project.
        /// </summary>
        public int TotalRemainingStatusOutputs
        {
            get
            {
                return _MasterId == 4 ? Math.Max(0, Constants.MAXIMUM_SC10_STATUS_OUTPUTS - _StatusOutputs.Count)
                    : QueryAvailableTerminals(null, CircuitPin.Convertible_SSO, null).Count(t => t.IsAvailable);
            }
        }

        /// <summary>How many more virtual status outputs the project can take (MAXIMUM_VIRTUAL_STATUS_OUTPUTS in all).</summary>
        public int TotalRemainingVirtualStatusOutputs
        {
            get { return Constants.MAXIMUM_VIRTUAL_STATUS_OUTPUTS - _VirtualStatusOutputs.Count; }
        }

        /// <summary>How many more function blocks the project can take (MAXIMUM_FUNCTION_BLOCKS in all).</summary>
        public int TotalRemainingFunctionBlocks
        {
            get { return Math.Max(0, Constants.MAXIMUM_FUNCTION_BLOCKS - _FunctionBlocks.Count); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The terminals of a module (all modules when null) that can serve the given pin, each
        /// with whether it is still free for the user asking (null: any user): the model keeps no
        /// terminal from a pin, so every terminal serves, and is free while fewer than its
        /// MaximumUsers other elements are wired to it.
        /// </summary>
        public IEnumerable<Result<Terminal>> QueryAvailableTerminals(Module module, CircuitPin pin, IUser user)
        {
            IUser[] others = Elements.OfType<IUser>().Where(u => u != user).ToArray();
            return (module != null ? new[] { module } : _Modules.ToArray()).SelectMany(m => m.Terminals)
                .Select(t => new Result<Terminal>(t) { IsAvailable = others.Count(u => u.TerminalUser.Terminals.Contains(t)) < t.MaximumUsers });
        }

        #region Pages

        /// <summary>Adds a page after the others, numbered one above the highest.</summary>
        public Page AddFunctionalPage()
        {
            var page = new Page(_FunctionalPages.Max(p => p.Number) + 1);
            _FunctionalPages.Add(page);
            return page;
        }

        /// <summary>
        /// Removes the page; refused (false) while an element stands on it or it is the only page.
        /// </summary>
        public bool DeleteFunctionalPage(Page page)
        {
            if (_FunctionalPages.Count < 2 || !_FunctionalPages.Contains(page) || Elements.Any(e => IsOnPage(e, page)))
            {
                return false;
            }
            return _FunctionalPages.Remove(page);
        }

        /// <summary>
        /// Moves an element to another place on the functional pages; refused (false) when the
        /// place lies outside its page or another element takes any of its rows there.
        /// </summary>
        public bool MoveFunctionalElement(Element.Base element, PageLocation location)
        {
            if (element.Properties.MasterLocation == null || !_FunctionalPages.Contains(location.Page)
                || !location.Page.IsFree(location.Column, location.Row, element.GridRowHeight, element))
            {
                return false;
            }
            element.Properties.MasterLocation.Value = location;
            return true;
        }

        private static bool IsOnPage(Element.Base element, Page page)
        {
            Location location = element.Properties.MasterLocation;
            return location != null && location.Value != null && location.Value.Page == page;
        }

        #endregion Pages

        #region Blocks

        /// <summary>The kinds of block, each available while the project takes more function blocks.</summary>
        public IEnumerable<Result<BlockElementDescriptor>> QueryAddableFunctionalElements()
        {
            bool available = TotalRemainingFunctionBlocks > 0;
            return BlockElementDescriptor.All.Select(d => new Result<BlockElementDescriptor>(d) { IsAvailable = available });
        }

        /// <summary>
        /// The properties a new block of this kind starts with: the first free name of its prefix,
        /// its nodes, a place at the top of the second column of the first page, and the settings
        /// of its kind (CreateDefaultBlockSettings).
        /// </summary>
        public Owner CreateDefaultBlockProperties(BlockElementDescriptor descriptor)
        {
            var properties = new List<Property.Base>
            {
                new TextString(PropertyType.Name, NextFreeName(descriptor.NamePrefix), descriptor.NamePrefix),
                new Location(new PageLocation(_FunctionalPages[0], 0, 1))
            };
            bool primary = true;
            foreach (PropertyType type in descriptor.InputNodes)
            {
                InputNode node = InputNode.Create(type);
                node.MaximumConnections = primary ? descriptor.PrimaryConnections : 1;
                properties.Add(node);
                primary = false;
            }
            properties.Add(OutputNode.Create(PropertyType.OutputNodePrimary));
            properties.AddRange(CreateDefaultBlockSettings(descriptor));
            return new Owner(properties);
        }

        /// <summary>
        /// The settings the edit dialog offers for the kind of block: the one-shot's mode; the
        /// bypass time and override of the block with a bypass input; the muting mode, end delay
        /// and time of the block with muting pairs; the time of the enabling-device block; the
        /// reset of the latch-reset block.
        /// </summary>
        private static IEnumerable<Property.Base> CreateDefaultBlockSettings(BlockElementDescriptor descriptor)
        {
            Func<PropertyType, TimeLimit> time = type => new TimeLimit(type, Constants.BLOCK_TIME,
                Constants.BLOCK_TIME_MINIMUM, Constants.BLOCK_TIME_MAXIMUM, Constants.BLOCK_TIME_INCREMENT);
            if (descriptor.ElementType == ElementType.OneShot)
            {
                yield return Choice(PropertyType.OneShotMode, OneShotType.NORMAL);
            }
            if (descriptor.InputNodes.Contains(PropertyType.InputNodeBypass))
            {
                yield return time(PropertyType.BypassTimeLimit);
                yield return Choice(PropertyType.BypassOverrideMode, BypassOverrideModeType.BYPASS);
            }
            if (descriptor.InputNodes.Contains(PropertyType.MutePair1))
            {
                yield return Choice(PropertyType.MutingMode, MutingModeType.TWO_PAIR);
                yield return time(PropertyType.MutingEndDelay);
                yield return time(PropertyType.Muting);
            }
            if (descriptor.InputNodes.Contains(PropertyType.InputNodeEnablingDevice))
            {
                yield return time(PropertyType.MaximumEnablingTime);
            }
            if (descriptor.InputNodes.Contains(PropertyType.InputNodeLatchReset))
            {
                yield return Choice(PropertyType.ResetOptions, ManualResetOptionType.SYSTEM);
                yield return new Property.Boolean(PropertyType.MonitoredReset, false);
            }
        }

        /// <summary>A setting that takes any value of its enumeration.</summary>
        private static ChoiceList<T> Choice<T>(PropertyType type, T value)
        {
            return new ChoiceList<T>(type, (T[])Enum.GetValues(typeof(T)), value);
        }

        /// <summary>Adds a block of the kind with the given properties.</summary>
        public Block AddNewFunctionalBlock(BlockElementDescriptor descriptor, Owner properties)
        {
            var block = new Block(descriptor.Category, descriptor.ElementType, properties);
            _FunctionBlocks.Add(block);
            return block;
        }

        /// <summary>Removes the block together with the connections to and from it.</summary>
        public void DeleteFunctionalBlock(Block block)
        {
            DeleteConnections(block);
            _FunctionBlocks.Remove(block);
        }

        /// <summary>The prefix followed by the lowest number from 1 that no element's name uses yet.</summary>
        private string NextFreeName(string prefix)
        {
            var names = new HashSet<string>(Elements.Where(e => e.Properties.Name != null).Select(e => e.Properties.Name.Value));
            int number = 1;
            while (names.Contains(prefix + number))
            {
                number++;
            }
            return prefix + number;
        }

        #endregion Blocks

        #region Connections

        /// <summary>
        /// Whether the wiring rules allow a connection from the output node to the input node,
        /// and if not, why: both nodes on one element (SAME_BLOCK), a node hidden
        /// (NODE_COLLAPSED_OUTPUT, NODE_COLLAPSED_INPUT), the two already connected
        /// (SHORT_CIRCUIT), the input node taking no more signals (NODE_FULL_INPUT), or the signal
        /// coming back to its own element (INFINITE_LOOP).
        /// </summary>
        public ConnectionErrorType CheckConnection(OutputNode output, InputNode input)
        {
            Element.Base from = output.Owner.Parent, to = input.Owner.Parent;
            if (from == to)
            {
                return ConnectionErrorType.SAME_BLOCK;
            }
            if (output.Visibility == NodeVisibility.Hidden)
            {
                return ConnectionErrorType.NODE_COLLAPSED_OUTPUT;
            }
            if (input.Visibility == NodeVisibility.Hidden)
            {
                return ConnectionErrorType.NODE_COLLAPSED_INPUT;
            }
            if (input.Sources.Any(s => s.Node == output))
            {
                return ConnectionErrorType.SHORT_CIRCUIT;
            }
            if (input.ConnectedSourcesCount >= input.MaximumConnections)
            {
                return ConnectionErrorType.NODE_FULL_INPUT;
            }
            if (Reaches(to, from))
            {
                return ConnectionErrorType.INFINITE_LOOP;
            }
            return ConnectionErrorType.OK;
        }

        /// <summary>
        /// Connects the output node to the input node when the wiring rules allow it; gives the
        /// rule's answer (OK when connected).
        /// </summary>
        public ConnectionErrorType Connect(OutputNode output, InputNode input)
        {
            ConnectionErrorType error = CheckConnection(output, input);
            if (error == ConnectionErrorType.OK)
            {
                _FunctionalConnections.Add(new Connection(output, input));
            }
            return error;
        }

        /// <summary>Whether a signal leaving the first element arrives, through the connections, at the second.</summary>
        private static bool Reaches(Element.Base start, Element.Base target)
        {
            var visited = new HashSet<Element.Base>();
            var pending = new Queue<Element.Base>();
            pending.Enqueue(start);
            while (pending.Count > 0)
            {
                foreach (OutputNode node in pending.Dequeue().Properties.OfType<OutputNode>())
                {
                    foreach (InputNode destination in node.Destinations)
                    {
                        Element.Base element = destination.Owner.Parent;
                        if (element == target)
                        {
                            return true;
                        }
                        if (element != null && visited.Add(element))
                        {
                            pending.Enqueue(element);
                        }
                    }
                }
            }
            return false;
        }

        #endregion Connections

        private void WatchFunctionalCollections()
        {
            _FunctionalPages.CollectionChanged += FunctionalPages_CollectionChanged;
            _FunctionalConnections.CollectionChanged += FunctionalConnections_CollectionChanged;
        }

        private void FunctionalPages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Page page in e.OldItems)
                {
                    page.Project = null;
                }
            }
            // A Reset gives no old items, so every page still held is set again below.
            foreach (Page page in _FunctionalPages)
            {
                page.Project = this;
            }
        }

        private void FunctionalConnections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Detach what left and attach what came; a Reset has no item lists, so everything
            // attached is compared with what the collection now holds.
            foreach (Connection connection in _AttachedConnections.ToArray())
            {
                if (!_FunctionalConnections.Contains(connection))
                {
                    connection.Output.RemoveDestination(connection.Input);
                    connection.Input.RemoveSource(connection.Output);
                    _AttachedConnections.Remove(connection);
                }
            }
            foreach (Connection connection in _FunctionalConnections)
            {
                if (!_AttachedConnections.Contains(connection))
                {
                    connection.Output.AddDestination(connection.Input);
                    connection.Input.AddSource(connection.Output);
                    _AttachedConnections.Add(connection);
                }
            }
        }

        #endregion Methods
    }
}
