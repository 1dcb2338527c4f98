namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The answer to a "save before going on?" question.
    /// </summary>
    public enum SaveCancelResult
    {
        SAVE,
        DONT_SAVE,
        CANCEL
    }
}
