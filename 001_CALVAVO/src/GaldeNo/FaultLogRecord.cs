namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// One entry of a controller's fault log. Only the two error-code kinds the program shows
    /// are here so far: the general kind of the fault (named after the GENERALERRORCODETYPE_ texts)
    /// and the advanced code, which is shown by its name. The entry's fields, and the values of
    /// both kinds as the controller sends them, come with the controller communication.
    /// </summary>
    public class FaultLogRecord
    {
        /// <summary>What part of the system a fault belongs to.</summary>
        public enum GeneralErrorCodeType
        {
            NOT_USED,
            INPUT,
            SAFETY_OUTPUT,
            STATUS_OUTPUT,
            EDM,
            SYSTEM,
            SYSTEM_2,
            SYSTEM_3,
            UNSUPPORTED
        }

        /// <summary>The detailed fault code; its members come with the controller communication.</summary>
        public enum AdvancedErrorCodeType
        {
        }
    }
}
