namespace CALVAVO.ViewModel.IndustrialEthernet
{
    /// <summary>What an EtherNet/IP input assembly instance carries, in counts of bits or words.</summary>
    public class EIPInstanceDefinition
    {
        public int Id { get; set; }

        public int MaxVOState { get; set; }

        public int MaxVOFault { get; set; }

        public int MaxVIOnOffInput { get; set; }

        public int MaxVRCDResetCancelDelay { get; set; }

        public int MaxVRCDFeedback { get; set; }

        public int MaxVOFaultIndex { get; set; }
    }

    /// <summary>
    /// One connection the L5X export offers: its input and output assembly instances and their
    /// sizes in bytes.
    /// </summary>
    public class InstanceInfo
    {
        public InstanceInfo(string input, string output, int inputSize, int outputSize)
        {
            Input = input;
            Output = output;
            InputSize = inputSize;
            OutputSize = outputSize;
        }

        public string Input { get; private set; }

        public string Output { get; private set; }

        public int InputSize { get; private set; }

        public int OutputSize { get; private set; }

        public override string ToString()
        {
            return Input + "/" + Output;
        }
    }

    /// <summary>
    /// The connections by export id (0-7), sized as EIPAssembliesVM writes their data: the input
    /// words end at 7 (ids 0, 3), 103 (ids 1, 4), 34 (ids 2, 5), 111 (id 6) and 239 (id 7); the
    /// output words at 1 (ids 0-2), 10 (ids 3-5) and 13 (ids 6, 7).
    /// </summary>
    public static class InstanceInfos
    {
        private static readonly InstanceInfo[] _Infos =
        {
            new InstanceInfo("100", "112", 16, 4),
            new InstanceInfo("101", "112", 208, 4),
            new InstanceInfo("103", "112", 70, 4),
            new InstanceInfo("100", "113", 16, 22),
            new InstanceInfo("101", "113", 208, 22),
            new InstanceInfo("103", "113", 70, 22),
            new InstanceInfo("104", "114", 224, 28),
            new InstanceInfo("105", "114", 480, 28)
        };

        public static InstanceInfo[] All
        {
            get { return _Infos; }
        }

        public static InstanceInfo GetInfo(int id)
        {
            return _Infos[id];
        }
    }
}
