namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The answer to a warning before an operation: go on anyway, stop to fix the cause, or
    /// cancel.
    /// </summary>
    public enum ContinueFixCancelResult
    {
        CONTINUE,
        FIX,
        CANCEL
    }
}
