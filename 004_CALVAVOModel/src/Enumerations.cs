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

    /// <summary>One device on an ISD chain.</summary>
    public class ISDInput
    {
        public ISDInput(string nodeName, IsdNodeType nodeType)
        {
            NodeName = nodeName;
            NodeType = nodeType;
        }

        public string NodeName { get; set; }

        public IsdNodeType NodeType { get; set; }
    }
}
