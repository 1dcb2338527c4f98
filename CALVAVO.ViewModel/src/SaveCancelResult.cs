namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The answer to a "save before going on?" question. Callers spell the members three ways,
    /// so the other spellings are aliases of the same values: NO and Save mean SAVE (the question
    /// DeviceManagerVM asks is answered NO when the project is to be saved first), DontSave means
    /// DONT_SAVE.
    /// </summary>
    public enum SaveCancelResult
    {
        SAVE,
        DONT_SAVE,
        CANCEL,

        NO = SAVE,
        Save = SAVE,
        DontSave = DONT_SAVE
    }
}
