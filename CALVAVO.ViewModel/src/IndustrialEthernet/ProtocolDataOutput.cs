namespace CALVAVO.ViewModel.IndustrialEthernet
{
    /// <summary>
    /// Where one virtual status output slot stands in each protocol. The slot's bits lie in 16-bit
    /// words as the EtherNet/IP input assemblies lay them out (see EIPAssembliesVM.ExportXML): with
    /// 64 outputs (instances 100 and 101) the states fill words 0-3, the fault flags words 4-7 and
    /// the fault indexes words 40-103; with 256 outputs (FID2 on, instance 103) the states fill
    /// words 0-15 and the fault flags words 16-31. EtherNet/IP shows "word:bit" (explicit messages
    /// read the same assembly), Modbus numbers the words from 1 as 3x/4x registers and their bits
    /// from 1 as discretes, PCCC reads the words as integer file N7. Addresses a layout lacks, and
    /// fault addresses while ShowFaultData is off, are null (an empty cell).
    /// </summary>
    public class ProtocolDataOutput
    {
        private const int FID1_OUTPUTS = 64;
        private const int FID1_FAULT_WORD = 4;
        private const int FID1_FAULT_INDEX_WORD = 40;
        private const int FID2_FAULT_WORD = 16;

        private readonly int _index;

        public ProtocolDataOutput(int index)
        {
            _index = index;
        }

        /// <summary>The slot's name, VO1 for slot 0.</summary>
        public string Name
        {
            get { return "VO" + (_index + 1); }
        }

        /// <summary>Whether the output's fault flag and fault index apply.</summary>
        public bool ShowFaultData { get; set; }

        private bool InFID1
        {
            get { return _index < FID1_OUTPUTS; }
        }

        private int Word
        {
            get { return _index / 16; }
        }

        private int Bit
        {
            get { return _index % 16; }
        }

        public string EIPAss_Stat { get { return InFID1 ? WordBit(Word, Bit) : null; } }

        public string EIPAss_FaultFlag { get { return Fault(InFID1 ? WordBit(FID1_FAULT_WORD + Word, Bit) : null); } }

        public string EIPAss_FaultIndex { get { return Fault(InFID1 ? (FID1_FAULT_INDEX_WORD + _index).ToString() : null); } }

        public string EIPAss_StatFID2 { get { return WordBit(Word, Bit); } }

        public string EIPAss_FaultFlagFID2 { get { return Fault(WordBit(FID2_FAULT_WORD + Word, Bit)); } }

        public string Modbus_StatDiscrete { get { return InFID1 ? Discrete(Word, Bit) : null; } }

        public string Modbus_Stat3x4x { get { return InFID1 ? Register(Word, Bit) : null; } }

        public string Modbus_FaultDiscrete { get { return Fault(InFID1 ? Discrete(FID1_FAULT_WORD + Word, Bit) : null); } }

        public string Modbus_Fault3x4x { get { return Fault(InFID1 ? Register(FID1_FAULT_WORD + Word, Bit) : null); } }

        public string Modbus_FaultIndex { get { return Fault(InFID1 ? (FID1_FAULT_INDEX_WORD + _index + 1).ToString() : null); } }

        public string Modbus_StatDiscreteFID2 { get { return Discrete(Word, Bit); } }

        public string Modbus_Stat3x4xFID2 { get { return Register(Word, Bit); } }

        public string Modbus_FaultDiscreteFID2 { get { return Fault(Discrete(FID2_FAULT_WORD + Word, Bit)); } }

        public string Modbus_Fault3x4xFID2 { get { return Fault(Register(FID2_FAULT_WORD + Word, Bit)); } }

        public string PCCC_Stat { get { return InFID1 ? Pccc(Word, Bit) : null; } }

        public string PCCC_FaultFlag { get { return Fault(InFID1 ? Pccc(FID1_FAULT_WORD + Word, Bit) : null); } }

        public string PCCC_FaultIndex { get { return Fault(InFID1 ? "N7:" + (FID1_FAULT_INDEX_WORD + _index) : null); } }

        public string PCCC_StatFID2 { get { return Pccc(Word, Bit); } }

        public string PCCC_FaultFlagFID2 { get { return Fault(Pccc(FID2_FAULT_WORD + Word, Bit)); } }

        private string Fault(string address)
        {
            return ShowFaultData ? address : null;
        }

        /// <summary>An EtherNet/IP word and bit, "3:15".</summary>
        public static string WordBit(int word, int bit)
        {
            return word + ":" + bit;
        }

        /// <summary>A Modbus 3x/4x register (from 1) and bit, "4:15" for word 3.</summary>
        public static string Register(int word, int bit)
        {
            return (word + 1) + ":" + bit;
        }

        /// <summary>A Modbus discrete (from 1), 64 for word 3 bit 15.</summary>
        public static string Discrete(int word, int bit)
        {
            return (word * 16 + bit + 1).ToString();
        }

        /// <summary>A PCCC integer file bit, "N7:3/15"; data sent to the controller is file N10.</summary>
        public static string Pccc(int word, int bit, int file = 7)
        {
            return "N" + file + ":" + word + "/" + bit;
        }
    }
}
