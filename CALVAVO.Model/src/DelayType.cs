/*
 * Defines three delay kinds with fixed integer values; NONE, being zero, is the enum's default
 * value.
 */
namespace CALVAVO.Model
{
    public enum DelayType
    {
        NONE = 0,
        OFF_DELAY = 1,
        ON_DELAY = 2
    }
}
