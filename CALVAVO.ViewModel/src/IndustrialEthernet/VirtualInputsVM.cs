namespace CALVAVO.ViewModel.IndustrialEthernet
{
    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Common.Collections;
    using CALVAVO.Language;
    using CALVAVO.Model;
    using CALVAVO.ViewModel.Text;

    /// <summary>
    /// The data a PLC sends the controller: the virtual non-safety inputs, each on its bit of words
    /// 0-3 of the output assemblies, and the virtual reset/cancel-delay (RCD) bits of word 8, whose
    /// feedback comes back in word 32 of the input assemblies (see EIPAssembliesVM.ExportXML).
    /// </summary>
    public class VirtualInputsVM : IndustrialEthernetBaseVM
    {
        /// <summary>The output word of the RCD control bits.</summary>
        public const int RESET_CONTROL_WORD = 8;

        /// <summary>The input word of the RCD feedback bits.</summary>
        public const int RESET_FEEDBACK_WORD = 32;

        private readonly BulkObservableCollection<VirtualInputVM> _Inputs = new BulkObservableCollection<VirtualInputVM>();
        private readonly BulkObservableCollection<VirtualResetVM> _Resets = new BulkObservableCollection<VirtualResetVM>();
        private readonly BulkObservableCollection<ProfinetInputRowVM> _ProfinetRows = new BulkObservableCollection<ProfinetInputRowVM>();

        public VirtualInputsVM(Project project)
            : base(project)
        {
            MessengerInstance.Register<Messages.ModelUpdatedMessage>(this, m => LoadData());
            LoadData();
        }

        public override KeyTextVM Name
        {
            get { return new KeyTextVM(TextKey.IEVI_TOPHEADING); }
        }

        /// <summary>The virtual non-safety inputs, by bit.</summary>
        public IBulkObservableCollection<VirtualInputVM> Inputs
        {
            get { return _Inputs; }
        }

        /// <summary>The elements with a virtual RCD bit, by bit.</summary>
        public IBulkObservableCollection<VirtualResetVM> Resets
        {
            get { return _Resets; }
        }

        /// <summary>
        /// The Profinet map of the same bits, a row per bit: slot A holds inputs 1-32, slot B
        /// inputs 33-64, slot C the RCD bits.
        /// </summary>
        public IBulkObservableCollection<ProfinetInputRowVM> ProfinetRows
        {
            get { return _ProfinetRows; }
        }

        public void LoadData()
        {
            _Inputs.CopyFrom(Project.VirtualNonSafetyInputs
                .Where(vi => vi.Properties.VirtualInputBitIndex != null)
                .Select(vi => new VirtualInputVM(vi, vi.Properties.VirtualInputBitIndex.Value))
                .OrderBy(vi => vi.BitIndex));
            _Resets.CopyFrom(Project.Elements
                .Where(e => e.Properties.VirtualResetBitIndex != null)
                .Select(e => new VirtualResetVM(e, e.Properties.VirtualResetBitIndex.Value))
                .OrderBy(r => r.BitIndex));
            _ProfinetRows.CopyFrom(Enumerable.Range(0, 32).Select(bit => new ProfinetInputRowVM(
                bit, NameAt(_Inputs, bit), NameAt(_Inputs, bit + 32), NameAt(_Resets, bit))));
        }

        private static string NameAt(IEnumerable<VirtualInputVM> items, int bit)
        {
            VirtualInputVM item = items.FirstOrDefault(i => i.BitIndex == bit);
            return item == null ? null : item.FullName;
        }
    }

    /// <summary>A virtual non-safety input and its control bit in each protocol.</summary>
    public class VirtualInputVM : ViewModelBase
    {
        public VirtualInputVM(Model.Element.Base element, int bitIndex)
        {
            Element = element;
            BitIndex = bitIndex;
        }

        public Model.Element.Base Element { get; private set; }

        /// <summary>The bit, from 0.</summary>
        public int BitIndex { get; private set; }

        /// <summary>The bit as the user numbers it, from 1.</summary>
        public int VirtualNumber
        {
            get { return BitIndex + 1; }
        }

        public string FullName
        {
            get { return Element.FullName; }
        }

        /// <summary>The output word of the control bit.</summary>
        protected virtual int ControlWord
        {
            get { return BitIndex / 16; }
        }

        /// <summary>The control bit in its word.</summary>
        protected virtual int ControlBit
        {
            get { return BitIndex % 16; }
        }

        public string Modbus_CtrlDiscrete { get { return ProtocolDataOutput.Discrete(ControlWord, ControlBit); } }

        public string Modbus_Ctrl3x4x { get { return ProtocolDataOutput.Register(ControlWord, ControlBit); } }

        public string EIPAss_Ctrl { get { return ProtocolDataOutput.WordBit(ControlWord, ControlBit); } }

        public string PCCC_Ctrl { get { return ProtocolDataOutput.Pccc(ControlWord, ControlBit, 10); } }
    }

    /// <summary>An element's virtual RCD bit: its control bit and its feedback bit.</summary>
    public class VirtualResetVM : VirtualInputVM
    {
        public VirtualResetVM(Model.Element.Base element, int bitIndex)
            : base(element, bitIndex)
        {
        }

        protected override int ControlWord
        {
            get { return VirtualInputsVM.RESET_CONTROL_WORD; }
        }

        protected override int ControlBit
        {
            get { return BitIndex; }
        }

        public string Modbus_FeedbackDiscrete { get { return ProtocolDataOutput.Discrete(VirtualInputsVM.RESET_FEEDBACK_WORD, BitIndex); } }

        public string Modbus_Feedback3x4x { get { return ProtocolDataOutput.Register(VirtualInputsVM.RESET_FEEDBACK_WORD, BitIndex); } }

        public string EIPAss_Feedback { get { return ProtocolDataOutput.WordBit(VirtualInputsVM.RESET_FEEDBACK_WORD, BitIndex); } }

        public string PCCC_Feedback { get { return ProtocolDataOutput.Pccc(VirtualInputsVM.RESET_FEEDBACK_WORD, BitIndex); } }
    }

    /// <summary>One bit of the Profinet map of the virtual inputs: byte:bit and the names there.</summary>
    public class ProfinetInputRowVM
    {
        public ProfinetInputRowVM(int bit, string slotA, string slotB, string slotC)
        {
            ByteBit = string.Format("{0}:{1}", bit / 8, bit % 8);
            SlotA = slotA;
            SlotB = slotB;
            SlotC = slotC;
        }

        public string ByteBit { get; private set; }

        public string SlotA { get; private set; }

        public string SlotB { get; private set; }

        public string SlotC { get; private set; }
    }
}
