namespace CALVAVO.Model.Element
{
    #region Using Directives

    using CALVAVO.Model.Property;

    #endregion

    /// <summary>A status output wired to a module's terminal.</summary>
    public class StatusOutput : WiredLogical
    {
        public StatusOutput(ElementType type, Module parentModule, Owner initialProperties) : base(CategoryType.Status_Output, type, 1, parentModule, initialProperties)
        {
        }
    }
}
