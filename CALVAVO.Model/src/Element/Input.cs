namespace CALVAVO.Model.Element
{
    #region Using Directives

    using CALVAVO.Model.Property;

    #endregion

    /// <summary>A safety input wired to a module's input terminals.</summary>
    public class Input : Physical
    {
        public Input(ElementType type, Module parentModule, Owner initialProperties) : base(CategoryType.InputCommon, type, 1, parentModule, initialProperties)
        {
        }
    }
}
