namespace CALVAVO.Model.Element
{
    #region Using Directives

    using CALVAVO.Model.Property;

    #endregion

    /// <summary>A logic or function block on the functional pages.</summary>
    public class Block : Base
    {
        /// <summary>How many grid rows a block takes on a functional page.</summary>
        public const int GRID_ROW_HEIGHT = 2;

        public Block(CategoryType category, ElementType type, Owner initialProperties) : base(category, type, GRID_ROW_HEIGHT, initialProperties)
        {
        }
    }
}
