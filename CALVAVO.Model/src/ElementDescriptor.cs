namespace CALVAVO.Model
{
    /// <summary>
    /// Describes a kind of element the user can add, named by its element type.
    /// </summary>
    public class ElementDescriptor
    {
        #region Constructors

        public ElementDescriptor(ElementType elementType)
        {
            ElementType = elementType;
        }

        #endregion Constructors

        #region Properties

        public ElementType ElementType { get; private set; }

        /// <summary>The group elements of this kind belong to.</summary>
        public CategoryType CategoryType
        {
            get { return ElementDescriptorDictionary.CategoryOf(ElementType); }
        }

        #endregion Properties
    }
}
