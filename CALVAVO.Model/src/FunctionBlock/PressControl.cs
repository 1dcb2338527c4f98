namespace CALVAVO.Model.FunctionBlock
{
    #region Using Directives

    using System.Linq;
    using CALVAVO.Model.Element;
    using CALVAVO.Model.Property;

    #endregion

    /// <summary>The press control function block, which runs a press through its stroke.</summary>
    public class PressControl : Block
    {
        public PressControl(CategoryType category, ElementType type, Owner initialProperties) : base(category, type, initialProperties)
        {
        }

        /// <summary>The block wired to the press control's inputs input; null when none is.</summary>
        public Block PressInputsFunctionBlock
        {
            get
            {
                InputNode node = Properties.InputNodePressControlInputs;
                return node == null ? null : node.Sources.Select(s => s.Node.Owner.Parent).OfType<Block>().FirstOrDefault();
            }
        }
    }

    /// <summary>The block that gathers a press control's inputs, with a stroke-select (SQS) input.</summary>
    public class PressControlInputsWithSQS : Block
    {
        public PressControlInputsWithSQS(CategoryType category, ElementType type, Owner initialProperties) : base(category, type, initialProperties)
        {
        }

        /// <summary>The press control this block's output is wired to; null when none is.</summary>
        public Block ParentFunctionBlock
        {
            get { return Properties.OutputNodePrimary.Destinations.Select(d => d.Owner.Parent).OfType<PressControl>().FirstOrDefault(); }
        }

        /// <summary>Whether the press control it serves starts on a single signal, as it last told.</summary>
        public bool ParentFunctionSingleSignalInitiation { get; set; }
    }
}
