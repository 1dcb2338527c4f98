namespace CALVAVO.Model
{
    /// <summary>
    /// Groups of elements, as the program lists and counts them.
    /// </summary>
    public enum CategoryType
    {
        InputCommon,
        SSIAdvanced,
        Relay,
        OutputAdvanced,
        Status_Output,
        VirtualStatus_Output,
        VirtualNonSafety_Input,
        FunctionBlock,
        FunctionBlock_Global
    }
}
