namespace CALVAVO.Model.Property
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Model.Functional;

    #endregion

    /// <summary>Whether a node is shown, and so can be connected.</summary>
    public enum NodeVisibility
    {
        Visible,
        Hidden
    }

    /// <summary>
    /// A point where a functional connection ends; the connections themselves are held by the
    /// project, and Owner.Parent is the element the node belongs to.
    /// </summary>
    public abstract partial class Node : Base
    {
        protected Node(PropertyType type) : base(type)
        {
        }

        /// <summary>
        /// Nodes match when they are of the same direction and type: a node's type names its kind,
        /// so a plain InputNode and a node-kind class of the same type match (see NodeKinds).
        /// </summary>
        public override bool DoesValueMatch(Base other)
        {
            return other is Node && other.Type == Type && (other is InputNode) == (this is InputNode);
        }
    }

    /// <summary>Where signals come into an element.</summary>
    public partial class InputNode : Node
    {
        private readonly List<Source> _Sources = new List<Source>();
        private int _MaximumConnections = 1;

        public InputNode(PropertyType type = PropertyType.InputNodePrimary) : base(type)
        {
        }

        /// <summary>
        /// One signal coming into an input node: the output node at the other end of a
        /// functional connection.
        /// </summary>
        public partial class Source
        {
            public Source(OutputNode node)
            {
                if (node == null)
                {
                    throw new ArgumentNullException("node");
                }
                Node = node;
            }

            /// <summary>The output node the signal comes from; Owner.Parent is its element.</summary>
            public OutputNode Node { get; private set; }
        }

        /// <summary>The signals connected to this node, in the order they were connected.</summary>
        public IEnumerable<Source> Sources
        {
            get { return _Sources.AsReadOnly(); }
        }

        /// <summary>How many signals are connected to this node.</summary>
        public int ConnectedSourcesCount
        {
            get { return _Sources.Count; }
        }

        /// <summary>
        /// How many signals the node takes; one unless set (a logic block's input takes several).
        /// </summary>
        public int MaximumConnections
        {
            get { return _MaximumConnections; }
            set
            {
                if (_MaximumConnections != value)
                {
                    _MaximumConnections = value;
                    FirePropertyChanged("MaximumConnections");
                }
            }
        }

        /// <summary>A new input node of the kind the type names (see NodeKinds).</summary>
        public static InputNode Create(PropertyType type)
        {
            return NodeKinds.CreateInputNode(type);
        }

        public override bool DoesValueMatch(Base other)
        {
            return base.DoesValueMatch(other) && ((InputNode)other)._MaximumConnections == _MaximumConnections;
        }

        public override Base CreateCopy()
        {
            InputNode copy = Create(Type);
            copy._MaximumConnections = _MaximumConnections;
            CopySettingsTo(copy);
            return copy;
        }

        internal void AddSource(OutputNode node)
        {
            _Sources.Add(new Source(node));
        }

        internal void RemoveSource(OutputNode node)
        {
            _Sources.RemoveAll(s => s.Node == node);
        }
    }

    /// <summary>Where an element's signal goes out.</summary>
    public partial class OutputNode : Node
    {
        private readonly List<InputNode> _Destinations = new List<InputNode>();

        public OutputNode(PropertyType type = PropertyType.OutputNodePrimary) : base(type)
        {
        }

        /// <summary>
        /// The input nodes this node is connected to, in the order they were connected; the
        /// project keeps this in step with its functional connections.
        /// </summary>
        public IList<InputNode> Destinations
        {
            get { return _Destinations.AsReadOnly(); }
        }

        /// <summary>A new output node of the kind the type names (see NodeKinds).</summary>
        public static OutputNode Create(PropertyType type)
        {
            return NodeKinds.CreateOutputNode(type);
        }

        public override Base CreateCopy()
        {
            OutputNode copy = Create(Type);
            CopySettingsTo(copy);
            return copy;
        }

        /// <summary>
        /// The safety outputs this node's signal reaches: the connections are followed from
        /// element to element (through every output node of a block) until they end at a safety
        /// output. Each element is visited once, so a loop in the wiring ends the walk.
        /// </summary>
        public IEnumerable<Element.SafetyOutput> SafetyOutputsControlled()
        {
            var controlled = new List<Element.SafetyOutput>();
            var visited = new HashSet<Element.Base>();
            var pending = new Queue<OutputNode>();
            pending.Enqueue(this);
            while (pending.Count > 0)
            {
                foreach (InputNode destination in pending.Dequeue().Destinations)
                {
                    Element.Base element = destination.Owner != null ? destination.Owner.Parent : null;
                    if (element == null || !visited.Add(element))
                    {
                        continue;
                    }
                    if (element is Element.SafetyOutput)
                    {
                        controlled.Add((Element.SafetyOutput)element);
                    }
                    else
                    {
                        foreach (OutputNode next in element.Properties.OfType<OutputNode>())
                        {
                            pending.Enqueue(next);
                        }
                    }
                }
            }
            return controlled;
        }

        internal void AddDestination(InputNode node)
        {
            _Destinations.Add(node);
        }

        internal void RemoveDestination(InputNode node)
        {
            _Destinations.Remove(node);
        }
    }

    /// <summary>Where an element stands on the functional pages.</summary>
    public class Location : ValueOf<PageLocation>
    {
        public Location(PageLocation initialValue) : base(PropertyType.MasterLocation, initialValue)
        {
        }

        public override Base CreateCopy()
        {
            return new Location(Value);
        }
    }
}
