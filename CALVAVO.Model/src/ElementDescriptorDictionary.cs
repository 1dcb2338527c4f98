namespace CALVAVO.Model
{
    #region Using Directives

    using System.Linq;

    #endregion

    /// <summary>
    /// Finds the descriptor of a kind of element: that of a block or input kind the user can add,
    /// else a plain one.
    /// </summary>
    public static class ElementDescriptorDictionary
    {
        public static ElementDescriptor LookupByElementType(ElementType elementType)
        {
            return BlockElementDescriptor.All.Cast<ElementDescriptor>().Concat(PhysicalElementDescriptor.All)
                .FirstOrDefault(d => d.ElementType == elementType) ?? new ElementDescriptor(elementType);
        }

        /// <summary>
        /// The group of an element kind: the blocks (those that can be added and the press control
        /// ones) are function blocks, the safety outputs, status outputs and the virtual ones are
        /// theirs, every other kind is an input.
        /// </summary>
        internal static CategoryType CategoryOf(ElementType elementType)
        {
            switch (elementType)
            {
                case ElementType.SafetyOutput:
                case ElementType.FenretiaSafetyOutput:
                    return CategoryType.OutputAdvanced;
                case ElementType.PCSStatusOutput:
                case ElementType.PressStatus:
                    return CategoryType.Status_Output;
                case ElementType.UserOutput:
                    return CategoryType.VirtualStatus_Output;
                case ElementType.FieldbusOutput:
                    return CategoryType.VirtualNonSafety_Input;
                case ElementType.PressControl:
                case ElementType.PrsCtrl:
                case ElementType.ModeSelection:
                    return CategoryType.FunctionBlock;
            }
            return BlockElementDescriptor.All.Any(d => d.ElementType == elementType) ? CategoryType.FunctionBlock : CategoryType.InputCommon;
        }
    }
}
