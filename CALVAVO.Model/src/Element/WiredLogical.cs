/*
 * Adds nothing to Physical; it passes every constructor argument straight through.
 */
namespace CALVAVO.Model.Element
{
    #region Using Directives

    using CALVAVO.Model.Property;

    #endregion

    public abstract class WiredLogical : Physical
    {
        #region Constructors

        protected WiredLogical(CategoryType category, ElementType type, int gridRowHeight, Module parentModule, Owner initialProperties) : base(category, type, gridRowHeight, parentModule, initialProperties)
        {
        }

        #endregion Constructors
    }
}
