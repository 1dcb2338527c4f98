namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The answer to a "save before going on?" question. Callers spell the members two ways, so
    /// the other spellings are aliases of the same values: Save means SAVE, DontSave means
    /// DONT_SAVE.
    /// </summary>
    public enum SaveCancelResult
    {
        SAVE,
        DONT_SAVE,
        CANCEL,

        Save = SAVE,
        DontSave = DONT_SAVE
    }
}
