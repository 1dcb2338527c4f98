using System;

namespace CALVAVO.GaldeNo
{
    /// <summary>
    /// One entry of a controller's fault log (FAULT_LOG_READ): its number, when it happened (time
    /// since the controller powered up), the general kind of the fault (named after the
    /// GENERALERRORCODETYPE_ texts), the advanced code, which is shown by its name, and the object
    /// and source it names.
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

        /// <summary>
        /// The detailed fault code as the controller sends it. No code has a name of its own, so a
        /// code shows as its number.
        /// </summary>
        public enum AdvancedErrorCodeType : ushort
        {
        }

        public ushort FaultNumber { get; set; }

        /// <summary>Time since the controller powered up.</summary>
        public TimeSpan Time { get; set; }

        public GeneralErrorCodeType GeneralErrorCode { get; set; }

        public AdvancedErrorCodeType AdvancedErrorCode { get; set; }

        public ushort ObjectIndex { get; set; }

        public byte SourceID { get; set; }

        public static FaultLogRecord Read(GaldeNoReader reader)
        {
            return new FaultLogRecord
            {
                FaultNumber = reader.UInt16(),
                Time = TimeSpan.FromSeconds(reader.UInt32()),
                GeneralErrorCode = (GeneralErrorCodeType)reader.Byte(),
                AdvancedErrorCode = (AdvancedErrorCodeType)reader.UInt16(),
                ObjectIndex = reader.UInt16(),
                SourceID = reader.Byte()
            };
        }
    }
}
