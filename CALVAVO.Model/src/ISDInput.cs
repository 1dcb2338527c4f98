/*
 * Pairs the name of one ISD chain device with its node type; both stay settable after
 * construction.
 */
namespace CALVAVO.Model
{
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
