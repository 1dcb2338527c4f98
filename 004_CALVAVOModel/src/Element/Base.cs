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
}
