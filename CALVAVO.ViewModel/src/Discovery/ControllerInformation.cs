using System.Net;

namespace CALVAVO.ViewModel.Discovery
{
    /// <summary>
    /// A controller the program can connect to over the network: its address (and the name it
    /// goes by in the list of controllers, when known).
    /// </summary>
    public class ControllerInformation
    {
        public ControllerInformation(IPAddress ipAddress, string name = null)
        {
            IPAddress = ipAddress;
            Name = name ?? string.Empty;
        }

        public IPAddress IPAddress { get; private set; }

        public string Name { get; private set; }
    }
}
