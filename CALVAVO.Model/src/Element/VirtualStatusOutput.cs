namespace CALVAVO.Model.Element
{
    #region Using Directives

    using CALVAVO.Model.Property;

    #endregion

    /// <summary>A status bit sent over the network; it occupies no terminal.</summary>
    public class VirtualStatusOutput : Base
    {
        public VirtualStatusOutput(ElementType type, Owner initialProperties) : base(CategoryType.VirtualStatus_Output, type, 1, initialProperties)
        {
        }
    }
}
