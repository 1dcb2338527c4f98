namespace CALVAVO.Model.FunctionBlock
{
    #region Using Directives

    using CALVAVO.Model.Element;
    using CALVAVO.Model.Property;

    #endregion

    /// <summary>The press control function block, which runs a press through its stroke.</summary>
    public class PressControl : Block
    {
        public PressControl(CategoryType category, ElementType type, Owner initialProperties) : base(category, type, initialProperties)
        {
        }
    }

    /// <summary>The block that gathers a press control's inputs, with a stroke-select (SQS) input.</summary>
    public class PressControlInputsWithSQS : Block
    {
        public PressControlInputsWithSQS(CategoryType category, ElementType type, Owner initialProperties) : base(category, type, initialProperties)
        {
        }
    }
}
