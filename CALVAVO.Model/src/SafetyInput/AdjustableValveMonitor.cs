namespace CALVAVO.Model.SafetyInput
{
    #region Using Directives

    using CALVAVO.Model.Element;
    using CALVAVO.Model.Property;

    #endregion

    /// <summary>An adjustable valve monitoring input; press controls name it for their closed-loop outputs.</summary>
    public class AdjustableValveMonitor : Input
    {
        public AdjustableValveMonitor(ElementType type, Module parentModule, Owner initialProperties) : base(type, parentModule, initialProperties)
        {
        }
    }
}
