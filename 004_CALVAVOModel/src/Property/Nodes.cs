namespace CALVAVO.Model.Property
{
    #region Using Directives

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
    public abstract class Node : Base
    {
        protected Node(PropertyType type) : base(type)
        {
        }

        public override bool DoesValueMatch(Base other)
        {
            return other != null && other.GetType() == GetType() && other.Type == Type;
        }
    }

    /// <summary>Where signals come into an element.</summary>
    public class InputNode : Node
    {
        public InputNode(PropertyType type = PropertyType.InputNodePrimary) : base(type)
        {
        }

        public override Base CreateCopy()
        {
            return new InputNode(Type);
        }
    }

    /// <summary>Where an element's signal goes out.</summary>
    public class OutputNode : Node
    {
        public OutputNode(PropertyType type = PropertyType.OutputNodePrimary) : base(type)
        {
        }

        public override Base CreateCopy()
        {
            return new OutputNode(Type);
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
