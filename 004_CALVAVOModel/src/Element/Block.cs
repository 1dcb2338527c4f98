namespace CALVAVO.Model.Element
{
    #region Using Directives

    using CALVAVO.Model.Property;

    #endregion

    /// <summary>A logic or function block on the functional pages.</summary>
    public class Block : Base
    {
        public Block(CategoryType category, ElementType type, Owner initialProperties) : base(category, type, 2, initialProperties)
        {
        }
    }
}
