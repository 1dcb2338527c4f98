/*
 * Holds three independent boolean flags that start false. Any caller can set them freely; there is
 * no validation and no change notification.
 */
namespace CALVAVO.Model.Query
{
    public class Flags
    {
        #region Fields

        bool _IsAvailable;

        bool _LacksTerminals;

        bool _NotSupported;

        #endregion Fields

        #region Constructors

        public Flags() { }

        #endregion Constructors

        #region Properties

        public bool IsAvailable { get { return _IsAvailable; } set { _IsAvailable = value; } }

        public bool LacksTerminals { get { return _LacksTerminals; } set { _LacksTerminals = value; } }

        public bool NotSupported { get { return _NotSupported; } set { _NotSupported = value; } }

        #endregion Properties
    }
}
