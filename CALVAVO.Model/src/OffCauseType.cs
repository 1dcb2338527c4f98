namespace CALVAVO.Model
{
    /// <summary>
    /// What live mode shows as the reason a safety output is in its state (the off-cause view).
    /// The names follow the OFFCAUSETYPE_ texts.
    /// </summary>
    public enum OffCauseType
    {
        SAFETY_OUTPUT_OUTPUT_NOT_CONFIGURED,
        SAFETY_OUTPUT_ON,
        SAFETY_OUTPUT_OFF,
        SAFETY_OUTPUT_ON_DELAY_PENDING,
        SAFETY_OUTPUT_OFF_DELAY_PENDING,
        SAFETY_OUTPUT_FAULT,
        MANUAL_RESET_NEEDED,
        MANUAL_RESET_NEEDED_FAULT,
        INPUT_STOP,
        INPUT_RUN,
        INPUT_CYCLE,
        INPUT_FAULT
    }
}
