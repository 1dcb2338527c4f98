namespace CALVAVO.Model.Element
{
    #region Using Directives

    using System;
    using CALVAVO.Model.Property;

    #endregion

    /// <summary>
    /// An element of the configuration: its kind, its group and its properties. The properties'
    /// Parent is this element.
    /// </summary>
    public abstract class Base
    {
        #region Fields

        private readonly CategoryType _Category;
        private readonly ElementType _Type;
        private readonly int _GridRowHeight;
        protected Owner _Properties;

        #endregion Fields

        #region Constructors

        protected Base(CategoryType category, ElementType type, int gridRowHeight, Owner initialProperties)
        {
            if (initialProperties == null)
            {
                throw new ArgumentNullException("initialProperties");
            }
            _Category = category;
            _Type = type;
            _GridRowHeight = gridRowHeight;
            Properties = initialProperties;
        }

        #endregion Constructors

        #region Properties

        public CategoryType Category
        {
            get { return _Category; }
        }

        public ElementType Type
        {
            get { return _Type; }
        }

        /// <summary>How many grid rows the element takes on a functional page.</summary>
        public int GridRowHeight
        {
            get { return _GridRowHeight; }
        }

        public Owner Properties
        {
            get { return _Properties; }
            set
            {
                _Properties = value;
                _Properties.Parent = this;
            }
        }

        public virtual string FullName
        {
            get { return _Properties.Name.Value; }
        }

        #endregion Properties
    }

    /// <summary>A safety input wired to a module's input terminals.</summary>
    public class SafetyInput : Physical
    {
        public SafetyInput(ElementType type, Module parentModule, Owner initialProperties) : base(CategoryType.InputCommon, type, 1, parentModule, initialProperties)
        {
        }
    }

    /// <summary>A safety output of a module.</summary>
    public class SafetyOutput : Physical
    {
        public SafetyOutput(Module parentModule, Owner initialProperties) : base(CategoryType.OutputAdvanced, ElementType.SafetyOutput, 2, parentModule, initialProperties)
        {
        }
    }

    /// <summary>A status output wired to a module's terminal.</summary>
    public class StatusOutput : WiredLogical
    {
        public StatusOutput(ElementType type, Module parentModule, Owner initialProperties) : base(CategoryType.Status_Output, type, 1, parentModule, initialProperties)
        {
        }
    }

    /// <summary>A status bit sent over the network; it occupies no terminal.</summary>
    public class VirtualStatusOutput : Base
    {
        public VirtualStatusOutput(ElementType type, Owner initialProperties) : base(CategoryType.VirtualStatus_Output, type, 1, initialProperties)
        {
        }
    }

    /// <summary>A non-safety input set over the network; it occupies no terminal.</summary>
    public class VirtualNonSafetyInput : Base
    {
        public VirtualNonSafetyInput(ElementType type, Owner initialProperties) : base(CategoryType.VirtualNonSafety_Input, type, 1, initialProperties)
        {
        }
    }

    /// <summary>A logic or function block on the functional pages.</summary>
    public class Block : Base
    {
        public Block(CategoryType category, ElementType type, Owner initialProperties) : base(category, type, 2, initialProperties)
        {
        }
    }
}
