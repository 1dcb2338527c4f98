namespace CALVAVO.Model
{
    /// <summary>
    /// The live state of an input or a safety output as the controller tracks it. The names
    /// follow the TRACKERSTATETYPE_ texts; NOT_USED (0) is an element the controller does not
    /// track.
    /// </summary>
    public enum TrackerStateType
    {
        NOT_USED,
        FAULT,
        INPUT_ACTIVE,
        INPUT_INACTIVE,
        INPUT_OPEN,
        INPUT_CLOSED,
        INPUT_READY,
        INPUT_RUN,
        INPUT_STOP,
        INPUT_CYCLE,
        INPUT_BYPASSED,
        INPUT_MUTED,
        INPUT_STARTUP_OFFTEST,
        SAFETY_OUTPUT_ON,
        SAFETY_OUTPUT_OFF,
        SAFETY_OUTPUT_ON_DELAY_PENDING,
        SAFETY_OUTPUT_OFF_DELAY_PENDING
    }
}
