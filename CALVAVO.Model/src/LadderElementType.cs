/*
 * Lists the kinds of ladder element, each fixed to an explicit integer from 0 to 23.
 */
namespace CALVAVO.Model
{
    /// <summary>
    /// Because every member has an explicit value, reordering the members keeps their integers
    /// unchanged, but renumbering one changes the result of any integer cast to or from this enum.
    /// </summary>
    public enum LadderElementType
    {
        BRANCH_RUNG = 0,
        PARALLEL_RUNGS = 1,
        SINGLE_CONTACT = 2,
        SINGLE_INVERTED_CONTACT = 3,
        COIL_RELAY_CONTACT = 4,
        COIL_RELAY_INVERTED_CONTACT = 5,
        DUAL_CONTACT = 6,
        DUAL_INVERTED_CONTACT = 7,
        BYPASS_TIME_LIMIT = 8,
        MUTING_TIME_LIMIT = 9,
        MUTING_BYPASS_TIME_LIMIT = 10,
        ENABLE_TIME_LIMIT = 11,
        TIMED_OFF_VALUE = 12,
        TIMED_ON_VALUE = 13,
        RS_FLIP_FLOP = 14,
        SR_FLIP_FLOP = 15,
        XOR_GATE = 16,
        PUSH_BUTTON = 17,
        COIL_RELAY = 18,
        SAFETY_OUTPUT = 19,
        SAFETY_OUTPUT_A = 20,
        SAFETY_OUTPUT_B = 21,
        VERTICAL_SPACE = 22,
        HORIZONTAL_SPACE = 23
    }
}
