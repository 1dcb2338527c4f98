namespace CALVAVO.Model.Element
{
    #region Using Directives

    using CALVAVO.Model.Property;

    #endregion

    /// <summary>A non-safety input set over the network; it occupies no terminal.</summary>
    public class VirtualNonSafetyInput : Base
    {
        public VirtualNonSafetyInput(ElementType type, Owner initialProperties) : base(CategoryType.VirtualNonSafety_Input, type, 1, initialProperties)
        {
        }
    }
}
