namespace CALVAVO.Model
{
    /// <summary>How the two channels of a dual-channel input relate.</summary>
    public enum InputClassType
    {
        Equivalent,
        Discrepant
    }

    /// <summary>Kinds of device on an ISD chain.</summary>
    public enum IsdNodeType
    {
        Unknown,
        EmergencyStop,
        SafeGuard,
        OptoSafetySensor
    }

    /// <summary>Modes of the one-shot block.</summary>
    public enum OneShotType
    {
        HEARTBEAT,
        NORMAL
    }

    /// <summary>Modes of the muting block.</summary>
    public enum MutingModeType
    {
        EXIT,
        ONE_PAIR,
        ONE_PAIR_ROBOTICS,
        TWO_PAIR,
        TWO_PAIR_DIRECTIONAL,
        Parallel
    }

    /// <summary>How a bypass block overrides its input.</summary>
    public enum BypassOverrideModeType
    {
        BYPASS,
        MUTE_DEPENDENT_OVERRIDE,
        NONE
    }

    /// <summary>What a manual reset input resets.</summary>
    public enum ManualResetOptionType
    {
        MANUAL_POWER_UP,
        SYSTEM,
        TRACK_INPUT_GROUP_1,
        TRACK_INPUT_GROUP_2,
        TRACK_INPUT_GROUP_3
    }

    /// <summary>How an output behaves at power-up.</summary>
    public enum PowerUpType
    {
        POWER_UP_AUTOMATIC,
        POWER_UP_MANUAL,
        POWER_UP_NORMAL
    }

    /// <summary>How closely the channels of an input must change together.</summary>
    public enum SimultaneityType
    {
        CONCURRENT,
        SIMULTANEOUS
    }

    /// <summary>The voltage an active signal has.</summary>
    public enum SignalConventionType
    {
        VDC_0,
        VDC_24
    }

    /// <summary>How a status output flashes.</summary>
    public enum FlashingRateType
    {
        FAST,
        NONE,
        NORMAL
    }

    /// <summary>Which control a safety output follows.</summary>
    public enum OutputControlType
    {
        PRIMARY,
        SECONDARY
    }

    /// <summary>What cancels a running off-delay.</summary>
    public enum OffDelayCancelType
    {
        CANCEL_DELAY_NODE_CANCELS,
        CONTROL_INPUT_CANCELS,
        DO_NOT_CANCEL
    }

    /// <summary>What cancels a running one-shot.</summary>
    public enum OneShotCancelType
    {
        CANCEL_DELAY_NODE_CANCELS,
        DO_NOT_CANCEL
    }

    /// <summary>What an output does when a cancelled off-delay ends.</summary>
    public enum OffDelayEndLogicType
    {
        KEEP_OUTPUT_ON,
        TURN_OUTPUT_OFF
    }

    /// <summary>The groups the input tracking view sorts inputs into.</summary>
    public enum InputTrackingGroupType
    {
        Circuits,
        PPS,
        ISD
    }
}
