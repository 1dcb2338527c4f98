/*
 * Defines the safety output element, always in the OutputAdvanced category, two grid rows high and
 * tied to the module passed in.
 */
namespace CALVAVO.Model.Element
{
    #region Using Directives

    using CALVAVO.Model.Property;

    #endregion

    /// <summary>A safety output of a module.</summary>
    public class SafetyOutput : Physical
    {
        public SafetyOutput(Module parentModule, Owner initialProperties) : base(CategoryType.OutputAdvanced, ElementType.SafetyOutput, 2, parentModule, initialProperties)
        {
        }
    }
}
