/*
 * Keeps one row per virtual status output slot, fills those rows from the project's virtual status
 * outputs in LoadData, and rebuilds them whenever a ModelUpdatedMessage arrives. The rows are read
 * by slot index through Data and feed three exports: comma-separated tag-comment lines for the
 * input data (ExportData, ExportIsdData) and for the output data (ExportInputIsdData), and an XML
 * module description written to a caller's XmlWriter (ExportXML). A connection id from 0 to 7
 * selects how many outputs are described and which fixed blocks of data words follow them. The ISD
 * blocks start at words 35, 67, 100, 103 and 112 in both the CSV path and the XML path. Labels are
 * translated with the culture of RootVM.CurrentLanguage or of Language.Translations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using CALVAVO.Model.Element;
using CALVAVO.Common.Collections;
using CALVAVO.ViewModel.Text;
using CALVAVO.Model;
using System.Xml;
using System.Globalization;

namespace CALVAVO.ViewModel.IndustrialEthernet
{
    /// <summary>
    /// The EtherNet/IP assembly table: a row for every virtual status output slot, and the
    /// exports of the PLC tag comments (CSV) and module (L5X) for a connection.
    /// </summary>
    public class EIPAssembliesVM : IndustrialEthernetBaseVM
    {
        #region "Constructors & Destructors"
        /// <summary>
        /// Initializes a new instance of the <see cref="EIPAssembliesVM"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        public EIPAssembliesVM(Project project) : base(project)
        {
            // Every ModelUpdatedMessage sent through this instance's messenger triggers a full
            // rebuild of the rows, so edits to the model show up in the table and in later exports
            // without any other wiring.
            MessengerInstance.Register<Messages.ModelUpdatedMessage>(this, project_Updated);
            // Fills the rows once during construction. The export methods index Data directly, for
            // example Data[i] for i below 64 or 256, so the rows must exist before any export
            // runs.
            LoadData();
        }

        /// <summary>
        /// Reloads the rows when the model changes.
        /// </summary>
        /// <param name="message">The message.</param>
        private void project_Updated(Messages.ModelUpdatedMessage message)
        {
            // Rebuilds every row instead of patching the changed ones, so labels, HasItem and
            // ShowFaultInfo always match the model as it is now.
            LoadData();
        }

        #endregion

        #region "Tags"
        /// <summary>
        /// The TAG string
        /// </summary>
        private const string TAG_STRING = "TAG";
        /// <summary>
        /// The COMMENT string
        /// </summary>
        private const string COMMENT_STRING = "COMMENT";
        /// <summary>
        /// The I1 string
        /// </summary>
        private const string I1_STRING = ":I1";
        /// <summary>
        /// The vendor CALVAVO string
        /// </summary>
        private const string VENDOR_CALVAVO_STRING = "Northwind SafetyController";
        /// <summary>
        /// The description of the connection's status tag
        /// </summary>
        private const string STATUS_OF_CONNECTION_STRING = "Status of Connection";
        /// <summary>
        /// The description of the input tag's data
        /// </summary>
        private const string DATA_FROM_CALVAVO_STRING = "Data from SafetyController";
        /// <summary>
        /// The description of each word of status data
        /// </summary>
        private const string CALVAVO_STATUS_DATA_STRING = "Status Data";
        /// <summary>
        /// An empty field
        /// </summary>
        private const string EMPTY_STRING = "";
        /// <summary>
        /// The access the PLC has to the tag
        /// </summary>
        private const string ATTRIBUTE_VALUE_STRING = "(ExternalAccess := Read/Write)";
        /// <summary>
        /// The tag member telling whether the connection faulted
        /// </summary>
        private const string CONNECTIONFAULTED_STRING = ".CONNECTIONFAULTED";
        /// <summary>
        /// The tag member holding the data
        /// </summary>
        private const string DATA_STRING = ".DATA";
        /// <summary>
        /// The start of an operand naming one word of the data
        /// </summary>
        private const string DATA_WORD_STRING = ".DATA[";
        /// <summary>
        /// The O1 string
        /// </summary>
        private const string O1_STRING = ":O1";
        /// <summary>
        /// The operand
        /// </summary>
        private const string OPERAND = "Operand";
        /// <summary>
        /// How many virtual status outputs the FID1 assemblies carry (instances 100 and 101)
        /// </summary>
        private const int FID1_OUTPUTS = 64;
        /// <summary>
        /// How many virtual status outputs the FID2 assemblies carry (instances 103 to 105)
        /// </summary>
        private const int FID2_OUTPUTS = 256;
        #endregion

        #region "Instance Definitions"
        /// <summary>
        /// The data
        /// </summary>
        private readonly BulkObservableCollection<EIPAssData> _Data = new BulkObservableCollection<EIPAssData>();
        /// <summary>
        /// The eip instance definition list
        /// </summary>
        private System.Collections.Generic.List<EIPInstanceDefinition> EIPInstanceDefinitionList = new System.Collections.Generic.List<EIPInstanceDefinition>();
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public override Text.KeyTextVM Name => new KeyTextVM(Language.TextKey.Ack_Assemblies);

        /// <summary>
        /// Loads the data.
        /// </summary>
        public void LoadData()
        {

            // The rebuild runs inside a timed section named "LoadEIPAssData", which is logged
            // through the class's log4net logger when the using block ends.
            using (EnterTimedSection(_log, "LoadEIPAssData"))
            {

                //Map of elements assigned to a VO, indexed by VO number
                VirtualStatusOutput[] vsos = new VirtualStatusOutput[Constants.MAXIMUM_VIRTUAL_STATUS_OUTPUTS];

                // Rows are first collected in a plain list and then passed to the bound collection
                // in a single CopyFrom call at the end, instead of being added to it one at a
                // time.
                List<EIPAssData> list = new List<EIPAssData>();
                
                // The first pass spreads the project's outputs into the array by their own number.
                // A slot no output claims stays null and later becomes an unassigned row.
                foreach (VirtualStatusOutput vso in Project.VirtualStatusOutputs)
                {
                    // The output's number is used directly as an array index, so it must lie
                    // between 0 and MAXIMUM_VIRTUAL_STATUS_OUTPUTS - 1, or the assignment throws
                    // IndexOutOfRangeException.
                    int vsoIndex = vso.Properties.VirtualStatusOutputNumber.Value;
                    // When two outputs carry the same number, the one enumerated later overwrites
                    // the earlier one and only it gets a row.
                    vsos[vsoIndex] = vso;
                }
                // Exactly one row is made per slot, assigned or not, so Data[i] is slot i and
                // Data.Count equals MAXIMUM_VIRTUAL_STATUS_OUTPUTS. The exports rely on this when
                // they index Data by slot number.
                for (int i = 0; i < Constants.MAXIMUM_VIRTUAL_STATUS_OUTPUTS; i++)
                {
                   
                    // Every row starts as unassigned: it shows the click-to-add text, the label is
                    // the unassigned text, and HasItem is false. ShowFaultInfo is not set here and
                    // keeps its default.
                    EIPAssData item = new EIPAssData(this, i)
                    {
                        Function = this.ClickToAddLabel,
                        LabelFunction = this.UnassignedLabel,
                        HasItem = false
                    };
                    // This is null for any slot that no virtual status output claimed in the first
                    // pass.
                    VirtualStatusOutput vso = vsos[i];

                    if (vso != null)
                    {
                        // The same label fills both Function and LabelFunction, so an assigned row
                        // shows its function text where an unassigned row would show the
                        // click-to-add prompt.
                        var vsoLabel = GetFunctionString(vso);
                        item.Function = vsoLabel;
                        item.LabelFunction = vsoLabel;
                        item.HasItem = true;

                        // Only regular element faults or start behavior element faults should be displayed
                        ElementType type = vso.Type;
                        // Fault data is shown only for these five element types. Rows of any other
                        // type keep ShowFaultInfo at its default, so the exports label their fault
                        // bits with the slot name.
                        if (type == ElementType.Type25 || type == ElementType.Type26 || type == ElementType.Type32 || type == ElementType.StartBehaviorElement || type == ElementType.StartBehaviorElementInput)
                        {
                            item.ShowFaultInfo = true;
                        }

                        // let's override the "Show Fault Info" property, in case it's coming from a non-safety input
                        if (vso.Properties.InputSelector != null && vso.Properties.InputSelector.Value is VirtualNonSafetyInput)
                        {
                            // This check runs after the type check, so a non-safety input source
                            // clears the flag even for the five types listed above.
                            item.ShowFaultInfo = false;
                        }
                    }

                    // Rows are added in slot order 0, 1, 2 and so on. That order is what makes
                    // Data[i] correspond to slot i.
                    list.Add(item);
                }
                // CopyFrom replaces the collection's contents with the new list, so rows from an
                // earlier load do not remain.
                _Data.CopyFrom(list);
            }
        }
        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>The data.</value>
        public ReadOnlyBulkObservableCollection<EIPAssData> Data
        {
            // Gives callers a read-only view, so they can read rows but cannot add or remove them.
            // Every reader of the rows in this class goes through this property.
            get { return _Data.AsReadOnly(); }
        }

        /// <summary>
        /// Gets the data populated.
        /// </summary>
        /// <value>The data populated.</value>
        public IEnumerable<EIPAssData> DataPopulated
        {
            // A lazy filter that is evaluated again on each enumeration. It yields only assigned
            // rows, in slot order, and reflects the latest LoadData.
            get { return this.Data.Where(d => d.HasItem); }
        }
        #endregion

        /// <summary>
        /// Appends three definitions to EIPInstanceDefinitionList, with Id 100, 101 and 103, each
        /// with its own maxima for state bits, fault bits, on/off inputs, reset/cancel/delay,
        /// feedback and fault index. Each call appends again, so calling it twice leaves six
        /// entries.
        /// </summary>
        private void CreateEIPInstanceDefinitionList()
        {
            // Id 100 carries 64 state and 64 fault bits and none of the other groups.
            EIPInstanceDefinition item = new EIPInstanceDefinition()
            {
                Id = 100,
                MaxVOState = 64,
                MaxVOFault = 64,
                MaxVIOnOffInput = 0,
                MaxVRCDResetCancelDelay = 0,
                MaxVRCDFeedback = 0,
                MaxVOFaultIndex = 0
            };
            this.EIPInstanceDefinitionList.Add(item);
            // Id 101 keeps the 64 state and fault bits and adds 128 on/off inputs, 32
            // reset/cancel/delay bits, 32 feedback bits and 64 fault-index entries.
            item = new EIPInstanceDefinition()
            {
                Id = 101,
                MaxVOState = 64,
                MaxVOFault = 64,
                MaxVIOnOffInput = 128,
                MaxVRCDResetCancelDelay = 32,
                MaxVRCDFeedback = 32,
                MaxVOFaultIndex = 64
            };
            this.EIPInstanceDefinitionList.Add(item);
            // Id 103 carries 256 state and 256 fault bits, matching FID2_OUTPUTS, and none of the
            // other groups.
            item = new EIPInstanceDefinition()
            {
                Id = 103,
                MaxVOState = 256,
                MaxVOFault = 256,
                MaxVIOnOffInput = 0,
                MaxVRCDResetCancelDelay = 0,
                MaxVRCDFeedback = 0,
                MaxVOFaultIndex = 0
            };
            this.EIPInstanceDefinitionList.Add(item);
        }

        /// <summary>
        /// Exports the data.
        /// </summary>
        /// <param name="controllerName">Name of the controller.</param>
        /// <param name="instanceDataType">Type of the instance data.</param>
        /// <param name="id">The identifier.</param>
        /// <returns>System.Collections.Generic.List&lt;System.String&gt;.</returns>
        public List<string> ExportData(string controllerName, string instanceDataType, int id)
        {
            // Each line has seven comma-separated fields: kind (TAG or COMMENT), empty, tag name,
            // description, empty, and then either data type, empty and attribute for the TAG line,
            // or the operand for COMMENT lines.
            List<string> lines = new List<string>();

            // The input tag name is the controller name followed by ":I1". For example, "PLC1"
            // becomes "PLC1:I1".
            string controllerDataName = $"{controllerName}{I1_STRING}";

            // Header
            string line = $"{TAG_STRING},{EMPTY_STRING},{controllerDataName}," +
                $"{VENDOR_CALVAVO_STRING},{instanceDataType},{EMPTY_STRING},{ATTRIBUTE_VALUE_STRING}";
            // The first line is the tag header. With controller "PLC1" it reads
            // "TAG,,PLC1:I1,<vendor text>,<instanceDataType>,,(ExternalAccess := Read/Write)".
            lines.Add(line);

            // STATUS OF CONNECTION
            line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName}," +
                $"{STATUS_OF_CONNECTION_STRING},{EMPTY_STRING},{controllerDataName}{CONNECTIONFAULTED_STRING}";
            // Describes the connection-fault member. With "PLC1" the operand is
            // "PLC1:I1.CONNECTIONFAULTED".
            lines.Add(line);

            // DATA FROM CALVAVO
            line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName}," +
                $"{DATA_FROM_CALVAVO_STRING},{EMPTY_STRING},{controllerDataName}{DATA_STRING}";
            // Describes the tag's data member as a whole, with the operand "PLC1:I1.DATA".
            lines.Add(line);

            // Together, first and currentVso decide when a word header line is emitted. currentVso
            // starts at 0, so without first the word 0 of the first assigned output would get no
            // header.
            bool first = true;
            int currentVso = 0;

            // The output labels below are translated with this culture, not with
            // RootVM.CurrentLanguage, which the ISD exports use.
            CultureInfo ci = Language.Translations.GetCultureInfo();
            // Ids 2, 5, 6 and 7 export 256 slots and every other id exports 64. Data must hold at
            // least that many rows, or Data[i] throws.
            int vsoCount = GetVoCount(id);
            for (int i = 0; i < vsoCount; i++)
            {
                // Status bytes of Virtual Status Outputs
                EIPAssData dataItem = this.Data[i];
                // Unassigned slots produce no line at all, so the exported bits are those of
                // assigned outputs only.
                if (dataItem.HasItem)
                {
                    // The protocol text has the form "word:bit", taken from EIPAss_Stat for the
                    // first 64 slots and from EIPAss_StatFID2 beyond them. For example, "2:5"
                    // gives word 2, bit 5. Text that is not numeric makes Convert.ToInt32 throw
                    // FormatException, and text without a colon leaves bytes[1] out of range.
                    var bytes = (i < FID1_OUTPUTS ? dataItem.ProtocolData.EIPAss_Stat : dataItem.ProtocolData.EIPAss_StatFID2).Split(':');
                    int currentState = Convert.ToInt32(bytes[0]);
                    int currentBitAddress = Convert.ToInt32(bytes[1]);

                    // e.g .DATA[0].0 , ... .DATA[0] ..
                    if (first || currentVso != currentState)
                    {
                        line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName}," +
                                $"{CALVAVO_STATUS_DATA_STRING},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{currentState}]";
                        lines.Add(line);
                        // Remembering the word lets the next output on the same word reuse the
                        // header already written.
                        currentVso = currentState;
                        first = false;
                    }

                    // The row's label is translated into the culture chosen above. Unassigned rows
                    // never reach this line.
                    string vsoName = dataItem.LabelFunction.Translate(ci);
                    // Writes one bit line. For word 2, bit 5 and controller "PLC1" the operand is
                    // "PLC1:I1.DATA[2].5" and the description is the translated label.
                    line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName}," +
                        $"{vsoName},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{currentVso}].{currentBitAddress}";
                    lines.Add(line);
                }
            }

            return lines;
        }

        /// <summary>
        /// Maps a connection id to the number of slots ExportData walks. Ids 0, 1, 3 and 4 give 64,
        /// ids 2, 5, 6 and 7 give 256, and any other value, negative ones included, falls back to
        /// 64.
        /// </summary>
        private int GetVoCount(int id)
        {
            switch (id)
            {
                case 0:
                case 1:
                case 3:
                case 4:
                    return FID1_OUTPUTS;
                case 2:
                case 5:
                case 6:
                case 7:
                    return FID2_OUTPUTS;
                default:
                    return FID1_OUTPUTS;
            }
        }

        /// <summary>
        /// Only ids 6 and above have ISD data. For lower ids the method returns null instead of an
        /// empty list, so callers must check for null. Word addresses start at 35 and each Add call
        /// covers two words, which is why address moves on by 2 after every call.
        /// </summary>
        public List<string> ExportIsdData(string controllerName, string instanceDataType, int id)
        {
            if (id < 6)
            {
                return null;
            }

            List<string> lines = new List<string>();

            string controllerDataName = $"{controllerName}{I1_STRING}";
            // The ISD block starts at input word 35, the same word where Write2Chains starts in
            // the XML path.
            int address = 35;

            // info, status
            AddReserveLines(lines, 0, Language.TextKey.ISD_Header_Information, address, controllerDataName); address += 2;
            // With two chains and two words per call, the information words are 35–38. Status then
            // takes 39–42, input status 43–46, second input status 47–50, output status 51–54,
            // second output status 55–58, error 59–62 and further information 63–66.
            AddReserveLines(lines, 1, Language.TextKey.ISD_Header_Information, address, controllerDataName); address += 2;

            AddStatusLines(lines, 0, Language.TextKey.ISD_Header_Status, address, controllerDataName); address += 2;
            AddStatusLines(lines, 1, Language.TextKey.ISD_Header_Status, address, controllerDataName); address += 2;

            // input lines
            AddStatusLines(lines, 0, Language.TextKey.ISD_Header_InputStatus, address, controllerDataName); address += 2;
            AddStatusLines(lines, 1, Language.TextKey.ISD_Header_InputStatus, address, controllerDataName); address += 2;

            // input lines2
            AddStatusLines(lines, 0, Language.TextKey.ISD_Header_InputStatus2, address, controllerDataName); address += 2;
            AddStatusLines(lines, 1, Language.TextKey.ISD_Header_InputStatus2, address, controllerDataName); address += 2;

            // output lines
            AddStatusLines(lines, 0, Language.TextKey.ISD_Header_OutputStatus, address, controllerDataName); address += 2;
            AddStatusLines(lines, 1, Language.TextKey.ISD_Header_OutputStatus, address, controllerDataName); address += 2;

            // output lines2
            AddStatusLines(lines, 0, Language.TextKey.ISD_Header_OutputStatus2, address, controllerDataName); address += 2;
            AddStatusLines(lines, 1, Language.TextKey.ISD_Header_OutputStatus2, address, controllerDataName); address += 2;

            // Error
            AddStatusLines(lines, 0, Language.TextKey.ISD_Header_Error, address, controllerDataName); address += 2;
            AddStatusLines(lines, 1, Language.TextKey.ISD_Header_Error, address, controllerDataName); address += 2;

            // further info
            AddReserveLines(lines, 0, Language.TextKey.ISD_Header_FurtherInformation, address, controllerDataName); address += 2;
            AddReserveLines(lines, 1, Language.TextKey.ISD_Header_FurtherInformation, address, controllerDataName); address += 2;

            // The type lines cover words 67–82, sixteen words, but address moves on by 33 to 100.
            // Words 83–99 therefore get no line here; the XML export marks them reserved.
            AddTypeLines(lines, address, controllerDataName); address += 2 * 16 + 1;

            // Final operands
            string description = GetTextKeyString(Language.TextKey.ISD_Operand_ReadRequestAcknowledge);
            // Words 100, 101 and 102 hold the three acknowledge operands, matching
            // WriteISDAcknowledge in the XML path.
            string line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}]";
            lines.Add(line);
            address++;

            description = GetTextKeyString(Language.TextKey.ISD_Operand_ChainRequestedAcknowledge);
            line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}]";
            lines.Add(line);
            address++;

            description = GetTextKeyString(Language.TextKey.ISD_Operand_DeviceRequestedAcknowledge);
            line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}]";
            lines.Add(line);
            address++;

            // The nine device-specific words are 103–111, and each gets the same translated
            // description. After the loop, address is 112.
            description = GetTextKeyString(Language.TextKey.ISD_Operand_DeviceSpecific);
            for (int i = 0; i < 9; i++)
            {
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}]";
                lines.Add(line);
                address++;
            }

            // Only id 7 adds the eight-chain block, starting at word 112. Each chain takes 16
            // words, so the block spans words 112–239.
            if (id > 6)
            {
                AddEightChains(lines, address, controllerDataName);
            }

            return lines;
        }

        /// <summary>
        /// Describes the output-side ISD request words. It returns null for ids below 6, like
        /// ExportIsdData, and otherwise writes exactly three lines.
        /// </summary>
        public List<string> ExportInputIsdData(string controllerName, int id)
        {
            if (id < 6)
            {
                return null;
            }

            List<string> lines = new List<string>();

            // Output operands use the controller name followed by ":O1". For example, "PLC1"
            // becomes "PLC1:O1".
            string controllerDataName = $"{controllerName}{O1_STRING}";

            // Words 11, 12 and 13 carry the read, chain and device requests. These are the same
            // words ExportOutputData2 writes in the XML path.
            int address = 11;

            var description = GetTextKeyString(Language.TextKey.ISD_Operand_ReadRequest);
            var line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}]";
            lines.Add(line);
            address++;

            description = GetTextKeyString(Language.TextKey.ISD_Operand_ChainRequested);
            line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}]";
            lines.Add(line);
            address++;

            description = GetTextKeyString(Language.TextKey.ISD_Operand_DeviceRequested);
            line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}]";
            lines.Add(line);
            return lines;
        }

        /// <summary>
        /// Adds the status lines.
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="textKey">The text key.</param>
        /// <param name="addr">The addr.</param>
        /// <param name="controllerDataName">Name of the controller data.</param>
        private void AddStatusLines(List<string> lines, int channel, Language.TextKey textKey, int addr, string controllerDataName)
        {
            // Describes two consecutive words for one channel. The first holds devices 1–16 and
            // the second holds devices from 17 on. Each word gets a header line followed by one
            // line per device bit, taken from ISDInputsArr[channel]. For example, 20 devices at
            // address 39 give word 39 bits .0–.15 and word 40 bits .0–.3.
            int address = addr;
            // Without device names the header starts with an empty name, so the description begins
            // with a space. AddReserveLines falls back to "Chain1", "Chain2" and so on instead.
            string deviceName = Project.ISDDeviceNames == null ? string.Empty : Project.ISDDeviceNames[channel];
            // Produces, for example, "<device> <translated header> 1-16".
            string description = GetDescription(deviceName, textKey, "1-16");
            string line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}]";
            lines.Add(line);

            // The first word holds at most 16 bits. With fewer devices, only that many bit lines
            // are written.
            int totalLimit = Math.Min(Project.ISDInputsArr[channel].Count, 16);

            for (int i = 0; i < totalLimit; i++)
            {
                description = GetDescription(Project.ISDInputsArr[channel].ElementAt(i).NodeName, textKey);
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}].{i}";
                lines.Add(line);
            }
            address++;

            description = GetDescription(deviceName, textKey, "17-32");
            line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}]";
            lines.Add(line);

            totalLimit = Math.Max(0, Project.ISDInputsArr[channel].Count - 16);

            // Device i is written on bit i − 16 of the second word, so device 17 lands on bit .0.
            for (int i = 16; i < Project.ISDInputsArr[channel].Count; i++)
            {
                description = GetDescription(Project.ISDInputsArr[channel].ElementAt(i).NodeName, textKey);
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}].{i - 16}";
                lines.Add(line);
            }
        }

        /// <summary>
        /// Adds the reserve lines.
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="textKey">The text key.</param>
        /// <param name="addr">The addr.</param>
        /// <param name="controllerDataName">Name of the controller data.</param>
        private void AddReserveLines(List<string> lines, int channel, Language.TextKey textKey, int addr, string controllerDataName)
        {
            // Writes a header line for the first word and a "Reserved" line for the second. For
            // the further-information header, the first word also gets bit lines.
            int address = addr;

            // When no device names are set, the fallback is "Chain" plus the channel number
            // counted from 1. For example, channel 0 gives "Chain1".
            string deviceName = Project.ISDDeviceNames == null ? "Chain" + (channel + 1).ToString() : Project.ISDDeviceNames[channel];

            string description = GetDescription(deviceName, textKey);
            string line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}]";
            lines.Add(line);

            // For further information, bits 0, 1, 2, 5, 6, 7, 8, 9 and 12 of the first word get
            // their own descriptions. The other bits get no line.
            if (textKey == Language.TextKey.ISD_Header_FurtherInformation)
            {
                description = GetDescription(deviceName, Language.TextKey.OPERATING_VOLTAGE_WARNING);
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}].{0}";
                lines.Add(line);

                description = GetDescription(deviceName, Language.TextKey.OPERATING_VOLTAGE_ERROR);
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}].{1}";
                lines.Add(line);

                description = GetDescription(deviceName, Language.TextKey.PowerCycleRequiered);
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}].{2}";
                lines.Add(line);

                description = GetDescription(deviceName, Language.TextKey.ActuationCode);
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}].{5}";
                lines.Add(line);

                description = GetDescription(deviceName, Language.TextKey.INTERNAL_TEMPERATURE);
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}].{6}";
                lines.Add(line);

                description = GetDescription(deviceName, Language.TextKey.ACTUATOR_DISTANCE);
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}].{7}";
                lines.Add(line);

                description = GetDescription(deviceName, Language.TextKey.SUPPLY_VOLTAGE);
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}].{8}";
                lines.Add(line);

                description = GetDescription(deviceName, Language.TextKey.OUTPUT_SWITCH_OFF_TIME);
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}].{9}";
                lines.Add(line);

                description = GetDescription(deviceName, Language.TextKey.RANGE_WARNING_COUNT);
                line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{description},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}].{12}";
                lines.Add(line);
            }
            // The second word is always labelled reserved, whichever header was passed in.
            address++;

            // The Reserved text is translated with Language.Translations.GetCultureInfo, while
            // GetDescription uses RootVM.CurrentLanguage. The two texts can come out in different
            // languages if those cultures differ.
            var culInfo = Language.Translations.GetCultureInfo();
            line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{TextVM.Create(Language.TextKey.Reserved).Translate(culInfo)},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address}]";
            lines.Add(line);
        }

        /// <summary>
        /// Adds the type lines.
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <param name="address">The address.</param>
        /// <param name="controllerDataName">Name of the controller data.</param>
        private void AddTypeLines(List<string> lines, int address, string controllerDataName)
        {
            // Writes 16 consecutive words, each naming a pair of devices. Word address + 0 reads
            // "Device 1 and 2 code" and word address + 15 reads "Device 31 and 32 code". These
            // texts are not translated.
            for (int i = 0; i < 16; i++)
            {
                string text = "Device " + (2 * i + 1).ToString() + " and " + (2 * i + 2).ToString() + " code";
                string line = $"{COMMENT_STRING},{EMPTY_STRING},{controllerDataName},{text},{EMPTY_STRING},{controllerDataName}{DATA_WORD_STRING}{address + i}]";
                lines.Add(line);
            }
        }

        /// <summary>
        /// Adds the eight chains.
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <param name="address">The address.</param>
        /// <param name="controllerDataName">Name of the controller data.</param>
        private void AddEightChains(List<string> lines, int address, string controllerDataName)
        {
            // Each chain z takes 16 words, so chain z starts at address + 16z. Starting from 112,
            // chain 0 uses 112–127 and chain 7 uses 224–239. The channel index z reaches 7, so
            // ISDDeviceNames and ISDInputsArr are read up to index 7.
            for (int z = 0; z < 8; z++)
            {
                // info
                AddReserveLines(lines, z, Language.TextKey.ISD_Header_Information, address, controllerDataName); address += 2;

                // status
                AddStatusLines(lines, z, Language.TextKey.ISD_Header_Status, address, controllerDataName); address += 2;

                // input lines
                AddStatusLines(lines, z, Language.TextKey.ISD_Header_InputStatus, address, controllerDataName); address += 2;

                // input lines2
                AddStatusLines(lines, z, Language.TextKey.ISD_Header_InputStatus2, address, controllerDataName); address += 2;

                // output lines
                AddStatusLines(lines, z, Language.TextKey.ISD_Header_OutputStatus, address, controllerDataName); address += 2;

                // output lines2
                AddStatusLines(lines, z, Language.TextKey.ISD_Header_OutputStatus2, address, controllerDataName); address += 2;

                // Error
                AddStatusLines(lines, z, Language.TextKey.ISD_Header_Error, address, controllerDataName); address += 2;

                // further info
                AddReserveLines(lines, z, Language.TextKey.ISD_Header_FurtherInformation, address, controllerDataName); address += 2;
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <param name="name">The name of the chain or device.</param>
        /// <param name="textKey">The text key.</param>
        /// <param name="range">The devices the word holds, e.g. "1-16"; empty for none.</param>
        /// <returns>System.String.</returns>
        private string GetDescription(string name, Language.TextKey textKey, string range = "")
        {
            // When range is empty the result ends with a trailing space.
            return $"{name} {TextVM.Create(textKey).Translate(this.RootVM.CurrentLanguage)} {range}";
        }

        /// <summary>
        /// Gets the text key string.
        /// </summary>
        /// <param name="textKey">The text key.</param>
        /// <returns>System.String.</returns>
        private string GetTextKeyString(Language.TextKey textKey)
        {
            // Translates a text key with the culture of the root view model. The ISD operand
            // descriptions in the CSV exports get their text here.
            return TextVM.Create(textKey).Translate(this.RootVM.CurrentLanguage);
        }

        /// <summary>
        /// Writes one complete module element under the content root. This covers the Ethernet port
        /// with the project's IP address, communications sized from instanceInfo, a config tag of
        /// 400 zero bytes, and one connection with an input tag and an output tag, each with
        /// comments chosen by id. The end-document call and flushing or closing the writer are left
        /// to the caller.
        /// </summary>
        public void ExportXML(XmlWriter writer, int id, InstanceInfo instanceInfo, VirtualInputsVM InputsVM, string name)
        {
            // Passing true makes the XML declaration standalone="yes".
            writer.WriteStartDocument(true);
            writer.WriteStartElement("RSLogix5000Content");
            writer.WriteAttributeString("SchemaRevision", "1.0");
            writer.WriteAttributeString("SoftwareRevision", "26.00");
            // The name given by the caller is used both as the target name here and as the module
            // name below.
            writer.WriteAttributeString("TargetName", name);
            writer.WriteAttributeString("TargetType", "Module");
            writer.WriteAttributeString("ContainsContext", "false");
            // The "r" format gives an RFC 1123 style timestamp, which doesn't depend on the
            // culture; it is labelled GMT, so the time is taken in UTC.
            writer.WriteAttributeString("ExportDate", DateTime.UtcNow.ToString("r"));
            writer.WriteAttributeString("ExportOptions", "NoRawData DecoratedData Context Dependencies ForceProtectedEncoding AllProjDocTrans");
            writer.WriteStartElement("Module");
            writer.WriteAttributeString("Use", "Target");
            writer.WriteAttributeString("Name", name);
            writer.WriteAttributeString("CatalogNumber", "ETHERNET-MODULE");
            writer.WriteAttributeString("Vendor", "1");
            writer.WriteAttributeString("ProductType", "0");
            writer.WriteAttributeString("ProductCode", "18");
            writer.WriteAttributeString("Major", "1");
            writer.WriteAttributeString("Minor", "1");
            writer.WriteAttributeString("ParentModule", "Local");
            writer.WriteAttributeString("ParentModPortId", "2");
            writer.WriteAttributeString("Inhibited", "false");
            writer.WriteAttributeString("MajorFault", "false");
            writer.WriteStartElement("EKey");
            writer.WriteAttributeString("State", "Disabled");
            writer.WriteEndElement();
            writer.WriteStartElement("Ports");
            writer.WriteStartElement("Port");
            writer.WriteAttributeString("Id", "2");
            // The port address is the IP address text from the project's Ethernet settings.
            writer.WriteAttributeString("Address", Project.EthernetProperties.EthernetSettings.IPAddress.Text);
            writer.WriteAttributeString("Type", "Ethernet");
            writer.WriteAttributeString("Upstream", "true");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Communications");
            writer.WriteAttributeString("CommMethod", "536870915");
            // The connection sizes come from instanceInfo. The same values appear again on the
            // Connection element and size the input tag's data.
            writer.WriteAttributeString("PrimCxnInputSize", instanceInfo.InputSize.ToString());
            writer.WriteAttributeString("PrimCxnOutputSize", instanceInfo.OutputSize.ToString());
            writer.WriteStartElement("ConfigTag");
            writer.WriteAttributeString("ConfigSize", "0");
            writer.WriteAttributeString("ExternalAccess", "Read/Write");
            writer.WriteStartElement("Data");
            writer.WriteAttributeString("Format", "Decorated");
            writer.WriteStartElement("Structure");
            writer.WriteAttributeString("DataType", "AB:ETHERNET_MODULE:C:0");
            // The config data is a SINT array of 400 elements. Its Dimensions attribute and the
            // element count written next must both be 400.
            writer.WriteStartElement("ArrayMember");
            writer.WriteAttributeString("Name", "Data");
            writer.WriteAttributeString("DataType", "SINT");
            writer.WriteAttributeString("Dimensions", "400");
            writer.WriteAttributeString("Radix", "Hex");
            // Writes elements "[0]" to "[399]", each with the hex value "16#00".
            WriteArrayMemberElement(writer, 400, "16#00");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Connections");
            writer.WriteStartElement("Connection");
            writer.WriteAttributeString("Name", "Standard");
            writer.WriteAttributeString("RPI", "100000");
            writer.WriteAttributeString("Type", "Output");
            // The input and output connection points and sizes are taken as given from
            // instanceInfo.
            writer.WriteAttributeString("InputCxnPoint", instanceInfo.Input);
            writer.WriteAttributeString("OutputCxnPoint", instanceInfo.Output);
            writer.WriteAttributeString("InputSize", instanceInfo.InputSize.ToString());
            writer.WriteAttributeString("OutputSize", instanceInfo.OutputSize.ToString());
            writer.WriteAttributeString("EventID", "0");
            writer.WriteAttributeString("ProgrammaticallySendEventTrigger", "false");
            writer.WriteAttributeString("Unicast", "true");
            writer.WriteStartElement("InputTag");
            writer.WriteAttributeString("ExternalAccess", "Read/Write");
            writer.WriteStartElement("Description");
            writer.WriteCData(VENDOR_CALVAVO_STRING);
            writer.WriteEndElement();
            // The comments written inside the input tag depend on id and describe the words of the
            // input data.
            WriteComments(writer, id, InputsVM);
            // The input data array is sized from instanceInfo.InputSize in bytes, with the "I"
            // suffix in its data type.
            WriteDecorated(writer, instanceInfo.InputSize, "I");
            writer.WriteEndElement();
            // The output tag looks its size up again through InstanceInfos.GetInfo(id), while the
            // input tag uses instanceInfo. The two agree only if the caller passes the info for
            // the same id.
            WriteOutputTag(writer, id, InputsVM);
            // These five closes end, in order, Connection, Connections, Communications, Module and
            // the content root. They balance the start elements still open at this point.
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes total elements, indexed "[0]" to "[total-1]", all with the same value.
        /// </summary>
        private static void WriteArrayMemberElement(XmlWriter writer, int total, string symbol)
        {
            for (int i = 0; i < total; i++)
            {
                writer.WriteStartElement("Element");
                writer.WriteAttributeString("Index", $"[{i}]");
                writer.WriteAttributeString("Value", symbol);
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// The Comments element opens with a comment on the whole ".DATA" member and then adds the
        /// id-specific word and bit comments.
        /// </summary>
        public void WriteComments(XmlWriter writer, int selected, VirtualInputsVM inputsVM)
        {
            writer.WriteStartElement("Comments");
            writer.WriteStartElement("Comment");
            writer.WriteAttributeString(OPERAND, DATA_STRING);
            writer.WriteCData(DATA_FROM_CALVAVO_STRING);
            writer.WriteEndElement();

            WriteInputData(writer, selected, inputsVM);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Ids 0 and 3 share the 64-output layout, 1 and 4 the 64-output layout with fault indexes,
        /// and 2 and 5 the 256-output layout. Id 6 adds two ISD chains and id 7 adds eight more.
        /// Any other id falls back to the 64-output layout.
        /// </summary>
        private void WriteInputData(XmlWriter writer, int selected, VirtualInputsVM inputsVM)
        {
            switch (selected)
            {
                case 0: ExportData0(writer); break;
                case 1: ExportData1(writer); break;
                case 2: ExportData2(writer, inputsVM); break;
                case 3: ExportData0(writer); break;
                case 4: ExportData1(writer); break;
                case 5: ExportData2(writer, inputsVM); break;
                case 6: ExportData6(writer, inputsVM); break;
                case 7: ExportData7(writer, inputsVM); break;
                default: ExportData0(writer); break;
            }
        }

        /// <summary>
        /// With 64 outputs, the state bits fill words 0–3. Delta 4 puts the fault bits on words
        /// 4–7.
        /// </summary>
        private void ExportData0(XmlWriter writer)
        {
            WriteVos(writer, FID1_OUTPUTS);
            WriteFault(writer, FID1_OUTPUTS, 4);
        }

        private void ExportData1(XmlWriter writer)
        {
            ExportData0(writer);
            // Words 8–39 are written as reserved, so the fault-index words can begin at 40.
            WriteReserved(writer, "reserved", 8, 40);

            // One word per output: slot i goes to word Index + 40, so slot 0 is word 40 and slot
            // 63 is word 103. An unassigned or non-fault slot 0 reads "VO1Fault Index".
            for (int i = 0; i < FID1_OUTPUTS; i++)
            {
                if (Data[i].ShowFaultInfo)
                {
                    WriteOperand(writer, Data[i].Index + 40, Data[i].LabelFunction.Translate(this.RootVM.CurrentLanguage) + "Fault Index");
                }
                else
                {
                    WriteOperand(writer, Data[i].Index + 40, "VO" + (i + 1).ToString() + "Fault Index");
                }
            }
        }

        private void ExportData2(XmlWriter writer, VirtualInputsVM inputsVM)
        {
            // With 256 outputs, the state bits fill words 0–15. Delta 16 puts the fault bits on
            // words 16–31.
            WriteVos(writer, FID2_OUTPUTS);
            WriteFault(writer, FID2_OUTPUTS, 16);

            // The feedback word is at the word given by RESET_FEEDBACK_WORD. Its bits are labelled
            // with each reset's name followed by "Feedback".
            WriteVRCD(writer, inputsVM, VirtualInputsVM.RESET_FEEDBACK_WORD, CALVAVO_STATUS_DATA_STRING, "Feedback");

            WriteOperand(writer, 33, "reserved");
            WriteOperand(writer, 34, "Actuation Code Feedback");
        }

        /// <summary>
        /// Builds on the 256-output layout. Two chains fill words 35–66, detected devices take
        /// 67–82, words 83–99 are reserved, and the acknowledge and device-specific words run from
        /// 100 to 111.
        /// </summary>
        private void ExportData6(XmlWriter writer, VirtualInputsVM inputsVM)
        {
            ExportData2(writer, inputsVM);

            Write2Chains(writer);

            // WriteReserved stops before its upper bound, so this covers words 67–82 and the next
            // call covers words 83–99.
            WriteReserved(writer, "Detected ISD Devices Array of 32 Bytes", 67, 83);
            WriteReserved(writer, "reserved", 83, 100);

            WriteISDAcknowledge(writer, 100);
        }

        /// <summary>
        /// Id 7 extends the id 6 layout with eight more chains starting at word 112.
        /// </summary>
        private void ExportData7(XmlWriter writer, VirtualInputsVM inputsVM)
        {
            ExportData6(writer, inputsVM);

            Write8Chains(writer);
        }

        private void Write8Chains(XmlWriter writer)
        {
            // Without ISD inputs, nothing is written, so words 112–239 get no comments.
            if (Project.ISDInputs == null)
            {
                return;
            }

            // Each chain gets 16 words (information, six status kinds and further information, two
            // words each), so chain i starts at word 112 + 16i.
            int index = 112;
            for (int i = 0; i < 8; i++)
            {
                WriteDeviceCount(writer, index, Project.ISDDeviceNames[i], Language.TextKey.ISD_Header_Information); index += 2;
                WriteStatus(writer, index, Project.ISDDeviceNames[i], Language.TextKey.ISD_Header_Status); index += 2;
                WriteStatus(writer, index, Project.ISDDeviceNames[i], Language.TextKey.ISD_Header_InputStatus); index += 2;
                WriteStatus(writer, index, Project.ISDDeviceNames[i], Language.TextKey.ISD_Header_InputStatus2); index += 2;
                WriteStatus(writer, index, Project.ISDDeviceNames[i], Language.TextKey.ISD_Header_OutputStatus); index += 2;
                WriteStatus(writer, index, Project.ISDDeviceNames[i], Language.TextKey.ISD_Header_OutputStatus2); index += 2;
                WriteStatus(writer, index, Project.ISDDeviceNames[i], Language.TextKey.ISD_Header_Error); index += 2;
                WriteDeviceCount(writer, index, Project.ISDDeviceNames[i], Language.TextKey.ISD_Header_FurtherInformation); index += 2;
            }
        }

        private void Write2Chains(XmlWriter writer)
        {
            // Without ISD inputs, words 35–66 get no comments.
            if (Project.ISDInputs == null)
            {
                return;
            }

            int index = 35;

            // input lines
            string name0 = Project.ISDDeviceNames == null ? "ISD1" : Project.ISDDeviceNames[0];
            string name1 = Project.ISDDeviceNames == null ? "ISD2" : Project.ISDDeviceNames[1];
            // Both chains' words alternate kind by kind. Information takes 35–38, status 39–42 and
            // so on up to further information at 63–66, the same layout as ExportIsdData.
            WriteDeviceCount(writer, index, name0, Language.TextKey.ISD_Header_Information); index += 2;
            WriteDeviceCount(writer, index, name1, Language.TextKey.ISD_Header_Information); index += 2;

            WriteStatus(writer, index, name0, Language.TextKey.ISD_Header_Status); index += 2;
            WriteStatus(writer, index, name1, Language.TextKey.ISD_Header_Status); index += 2;

            WriteStatus(writer, index, name0, Language.TextKey.ISD_Header_InputStatus); index += 2;
            WriteStatus(writer, index, name1, Language.TextKey.ISD_Header_InputStatus); index += 2;

            WriteStatus(writer, index, name0, Language.TextKey.ISD_Header_InputStatus2); index += 2;
            WriteStatus(writer, index, name1, Language.TextKey.ISD_Header_InputStatus2); index += 2;

            WriteStatus(writer, index, name0, Language.TextKey.ISD_Header_OutputStatus); index += 2;
            WriteStatus(writer, index, name1, Language.TextKey.ISD_Header_OutputStatus); index += 2;

            WriteStatus(writer, index, name0, Language.TextKey.ISD_Header_OutputStatus2); index += 2;
            WriteStatus(writer, index, name1, Language.TextKey.ISD_Header_OutputStatus2); index += 2;

            WriteStatus(writer, index, name0, Language.TextKey.ISD_Header_Error); index += 2;
            WriteStatus(writer, index, name1, Language.TextKey.ISD_Header_Error); index += 2;

            WriteDeviceCount(writer, index, name0, Language.TextKey.ISD_Header_FurtherInformation); index += 2;
            WriteDeviceCount(writer, index, name1, Language.TextKey.ISD_Header_FurtherInformation); index += 2;
        }

        /// <summary>
        /// The three acknowledge operands go on index, index + 1 and index + 2. WriteDeviceSpecific
        /// always starts at word 103, so the two blocks line up only when index is 100.
        /// </summary>
        private void WriteISDAcknowledge(XmlWriter writer, int index)
        {
            WriteOperand(writer, index++, "ISD Read Request Acknowledge");
            WriteOperand(writer, index++, "ISD Chain Requested Acknowledge");
            WriteOperand(writer, index++, "ISD Device Requested Acknowledge");

            WriteDeviceSpecific(writer);
        }

        /// <summary>
        /// Words 103 to 107 each get a word comment and 16 bit comments. A field wider than one bit
        /// repeats its label on every bit it covers; for example, "Teach-ins Remaining" sits on
        /// bits 4–7 of word 104. Words 108–111 get word comments only.
        /// </summary>
        private void WriteDeviceSpecific(XmlWriter writer)
        {
            CultureInfo culInfo = this.RootVM.CurrentLanguage;
            int index = 103;
            int sub = 0;
            WriteOperand(writer, index, "ISD Individual Device-Specific Data");
            WriteOperandIndividual(writer, index, sub++, "System Input Fault", culInfo);
            WriteOperandIndividual(writer, index, sub++, "reserved", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Sensor Not Paired", culInfo);
            WriteOperandIndividual(writer, index, sub++, "ISD Data Error", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Wrong Actuator/Button Status/Input Status", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Marginal Actuator/Button Status/Input Status", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Actuator Detected", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Input 2", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Input 1", culInfo);
            WriteOperandIndividual(writer, index, sub++, "ISD Data Error", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Local Reset Expected", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Operating Voltage Warning", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Operating Voltage Error", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Output 2", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Output 1", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Power Cycle Required", culInfo);

            // Moves to word 104 and restarts the bit counter at 0 for the next word's 16 bits.
            index++;
            sub = 0;
            WriteOperand(writer, index, "ISD Individual Device-Specific Data");
            WriteOperandIndividual(writer, index, sub++, "Fault Tolerant Outputs", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Local Reset Unit", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Cascadeable", culInfo);
            WriteOperandIndividual(writer, index, sub++, "High Coding Level", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Teach-ins Remaining", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Teach-ins Remaining", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Teach-ins Remaining", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Teach-ins Remaining", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Device ID", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Device ID", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Device ID", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Device ID", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Device ID", culInfo);
            // "Range Warning Count" covers bits 13–15 of word 104 and continues on bits 0–2 of
            // word 105.
            WriteOperandIndividual(writer, index, sub++, "Range Warning Count", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Range Warning Count", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Range Warning Count", culInfo);

            index++;
            sub = 0;
            WriteOperand(writer, index, "ISD Individual Device-Specific Data");
            WriteOperandIndividual(writer, index, sub++, "Range Warning Count", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Range Warning Count", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Range Warning Count", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Output Switch-off Time", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Output Switch-off Time", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Output Switch-off Time", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Output Switch-off Time", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Output Switch-off Time", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Number of Voltage Errors", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Number of Voltage Errors", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Number of Voltage Errors", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Number of Voltage Errors", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Number of Voltage Errors", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Number of Voltage Errors", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Number of Voltage Errors", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Number of Voltage Errors", culInfo);

            index++;
            sub = 0;
            WriteOperand(writer, index, "ISD Individual Device-Specific Data");
            WriteOperandIndividual(writer, index, sub++, "Internal Temperature", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Internal Temperature", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Internal Temperature", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Internal Temperature", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Internal Temperature", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Internal Temperature", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Internal Temperature", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Internal Temperature", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Actuator Distance", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Actuator Distance", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Actuator Distance", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Actuator Distance", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Actuator Distance", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Actuator Distance", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Actuator Distance", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Actuator Distance", culInfo);

            index++;
            sub = 0;
            WriteOperand(writer, index, "ISD Individual Device-Specific Data");
            WriteOperandIndividual(writer, index, sub++, "Supply Voltage", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Supply Voltage", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Supply Voltage", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Supply Voltage", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Supply Voltage", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Supply Voltage", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Supply Voltage", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Supply Voltage", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Expected Company Name", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Expected Company Name", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Expected Company Name", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Expected Company Name", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Received Company Name", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Received Company Name", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Received Company Name", culInfo);
            WriteOperandIndividual(writer, index, sub++, "Received Company Name", culInfo);

            // After word 107 is incremented to 108, the last four word comments go on words 108,
            // 109, 110 and 111.
            index++;
            WriteOperand(writer, index++, "Expected Code");
            WriteOperand(writer, index++, "Received Code");
            WriteOperand(writer, index++, "Internal Error A");
            WriteOperand(writer, index++, "Internal Error B");
        }

        /// <summary>
        /// Writes the same label on every word from low up to high − 1. For example, (8, 40) labels
        /// 32 words, 8 to 39.
        /// </summary>
        private void WriteReserved(XmlWriter writer, string str, int low, int high)
        {
            for (int i = low; i < high; i++)
            {
                WriteOperand(writer, i, str);
            }
        }

        /// <summary>
        /// Covers two words: index gets the chain name with the translated header, and index + 1
        /// gets "reserved". The increments change only the local copy, so callers move their own
        /// index on by 2.
        /// </summary>
        private void WriteDeviceCount(XmlWriter writer, int index, string chain, Language.TextKey textKey)
        {
            var str = $"{chain} {TextVM.Create(textKey).Translate(this.RootVM.CurrentLanguage)}";
            WriteOperand(writer, index++, str);
            WriteOperand(writer, index++, "reserved");
        }

        /// <summary>
        /// Covers two words. Each gets a header ending in "1-16" or "17-32" and then 16 bit
        /// comments named "&lt;chain&gt; Device n &lt;header&gt;", where n = j + 1 + 16i. Bit 0 of
        /// the second word is therefore Device 17. All 32 bits are written whatever the number of
        /// devices actually configured.
        /// </summary>
        private void WriteStatus(XmlWriter writer, int index, string chain, Language.TextKey textKey)
        {
            string str = "";

            for (int i = 0; i < 2; i++)
            {
                str = i == 0 ? $"{chain} {TextVM.Create(textKey).Translate(this.RootVM.CurrentLanguage)} 1-16" : $"{chain} {TextVM.Create(textKey).Translate(this.RootVM.CurrentLanguage)} 17-32";
                WriteOperand(writer, index + i, str);

                for (int j = 0; j < 16; j++)
                {
                    writer.WriteStartElement("Comment");
                    str = $".DATA[{index + i}].{j}";
                    writer.WriteAttributeString(OPERAND, str);
                    str = $"{chain} Device {j + 1 + (i * 16)} {TextVM.Create(textKey).Translate(this.RootVM.CurrentLanguage)}";
                    writer.WriteCData(str);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Writes a word comment with label0 on word index, followed by 16 bit comments whose text
        /// comes from GetVrcd for bits 0–15.
        /// </summary>
        private void WriteVRCD(XmlWriter writer, VirtualInputsVM inputsVM, int index, string label0, string label1)
        {
            WriteOperand(writer, index, label0);

            for (int i = 0; i < 16; i++)
            {
                writer.WriteStartElement("Comment");
                string operand = $".DATA[{index}].{i}";
                writer.WriteAttributeString(OPERAND, operand);
                writer.WriteCData(GetVrcd(i, inputsVM, label1));
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The first reset whose BitIndex equals the bit gives "&lt;full name&gt; &lt;symbol&gt;".
        /// If none matches, the text is "RCD n" for bit n − 1, followed by the symbol when one is
        /// given. For example, bit 0 becomes "RCD 1 Feedback", or "RCD 1" with an empty symbol.
        /// </summary>
        private string GetVrcd(int index, VirtualInputsVM InputsVM, string symbol)
        {
            string str = "";
            foreach (VirtualResetVM item in InputsVM.Resets)
            {
                if (item.BitIndex == index)
                {
                    str = item.Element.FullName + " " + symbol;
                    break;
                }
            }
            // With an empty symbol the separator is also empty, so the fallback text has no
            // trailing space.
            string separator = symbol == string.Empty ? symbol : " ";
            str = str == string.Empty ? "RCD " + (index + 1).ToString() + separator + symbol : str;
            return str;
        }

        /// <summary>
        /// Writes a comment on a whole word, with the operand ".DATA[index]".
        /// </summary>
        private void WriteOperand(XmlWriter writer, int index, string symbol)
        {
            writer.WriteStartElement("Comment");
            writer.WriteAttributeString(OPERAND, $".DATA[{index}]");
            writer.WriteCData(symbol);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the state bit of each of the first size rows with no offset, so Data must hold at
        /// least size rows.
        /// </summary>
        private void WriteVos(XmlWriter writer, int size)
        {
            for (int i = 0; i < size; i++)
            {
                WriteStatusOutputBit(writer, Data[i], CALVAVO_STATUS_DATA_STRING, EMPTY_STRING, 0);
            }
        }

        /// <summary>
        /// Writes the fault bit of each of the first size rows. delta shifts the word numbers past
        /// the state words, and the "_Fault" suffix marks the text.
        /// </summary>
        private void WriteFault(XmlWriter writer, int size, int delta)
        {
            for (int i = 0; i < size; i++)
            {
                WriteStatusOutputBit(writer, Data[i], CALVAVO_STATUS_DATA_STRING, "_Fault", delta);
            }
        }

        /// <summary>
        /// Slot n goes to word n / 16 + delta, bit n % 16. For example, slot 37 with delta 16 gives
        /// ".DATA[18].5". A slot that is a multiple of 16 first writes a header comment on its
        /// word, for example slot 32 with delta 0 writes ".DATA[2]" and then ".DATA[2].0".
        /// </summary>
        private void WriteStatusOutputBit(XmlWriter writer, EIPAssData dataItem, string label, string symbol, int delta)
        {
            CultureInfo culInfo = this.RootVM.CurrentLanguage;
            if (dataItem.Index % 16 == 0)
            {
                WriteOperand(writer, (dataItem.Index / 16) + delta, label);
            }
            writer.WriteStartElement("Comment");
            string operand = $"{DATA_STRING}[{(dataItem.Index / 16) + delta}].{dataItem.Index % 16}";
            writer.WriteAttributeString(OPERAND, operand);
            // A fault bit takes the output's label where fault data applies, a state bit wherever
            // an output is assigned; other bits take the slot's name.
            if ((delta > 0) ? dataItem.ShowFaultInfo : dataItem.HasItem)
            {
                writer.WriteCData(dataItem.LabelFunction.Translate(culInfo) + symbol);
            }
            else
            {
                // The fallback text is the slot's VSO name followed by the suffix, for example
                // with "_Fault" on a fault bit.
                writer.WriteCData(dataItem.VSO + symbol);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a comment on a single bit, with the operand ".DATA[index].subindex" and the label
        /// as given.
        /// </summary>
        private void WriteOperandIndividual(XmlWriter writer, int index, int subindex, string label, CultureInfo culInfo)
        {
            writer.WriteStartElement("Comment");
            string operand = $"{DATA_STRING}[{index}].{subindex}";
            writer.WriteAttributeString(OPERAND, operand);
            writer.WriteCData(label);
            writer.WriteEndElement();
        }

        /// <summary>
        /// size is in bytes and the array holds size / 2 INT elements, all "0". For example, size
        /// 10 with "I" gives data type "AB:ETHERNET_MODULE_INT_10Bytes:I:0" and 5 elements. An odd
        /// size drops the last byte from the element count.
        /// </summary>
        public void WriteDecorated(XmlWriter writer, int size, string symbol)
        {
            string dataType = "AB:ETHERNET_MODULE_INT_" + size.ToString() + "Bytes:" + symbol + ":0";
            writer.WriteStartElement("Data");
            writer.WriteAttributeString("Format", "Decorated");
            writer.WriteStartElement("Structure");
            writer.WriteAttributeString("DataType", dataType);
            writer.WriteStartElement("ArrayMember");
            writer.WriteAttributeString("Name", "Data");
            writer.WriteAttributeString("DataType", "INT");
            writer.WriteAttributeString("Dimensions", (size / 2).ToString());
            writer.WriteAttributeString("Radix", "Decimal");
            for (int i = 0; i < size / 2; i++)
            {
                writer.WriteStartElement("Element");
                writer.WriteAttributeString("Index", $"[{i}]");
                writer.WriteAttributeString("Value", "0");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Mirrors the input tag: a description, then comments chosen by id, then the data array
        /// sized from the output size looked up for that id.
        /// </summary>
        public void WriteOutputTag(XmlWriter writer, int selected, VirtualInputsVM InputsVM)
        {
            writer.WriteStartElement("OutputTag");
            writer.WriteAttributeString("ExternalAccess", "Read/Write");
            writer.WriteStartElement("Description");
            writer.WriteCData(VENDOR_CALVAVO_STRING);
            writer.WriteEndElement();
            this.WriteOutputComments(writer, selected, InputsVM);
            WriteDecorated(writer, InstanceInfos.GetInfo(selected).OutputSize, "O");
            writer.WriteEndElement();
        }
        /// <summary>
        /// As on the input side, a comment on the whole ".DATA" member comes first, followed by the
        /// id-specific comments.
        /// </summary>
        private void WriteOutputComments(XmlWriter writer, int selected, VirtualInputsVM InputsVM)
        {
            writer.WriteStartElement("Comments");
            writer.WriteStartElement("Comment");
            writer.WriteAttributeString(OPERAND, DATA_STRING);
            writer.WriteCData("Data to SafetyController");
            writer.WriteEndElement();
            this.WriteOutputData(writer, selected, InputsVM);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Ids 0–2 describe two control words, ids 3–5 use the extended layout, and ids 6–7 add the
        /// ISD request words. Any other id falls back to two control words.
        /// </summary>
        private void WriteOutputData(XmlWriter writer, int id, VirtualInputsVM inputsVM)
        {
            switch (id)
            {
                case 0: this.ExportOutputData0(writer, inputsVM, 2); break;
                case 1: this.ExportOutputData0(writer, inputsVM, 2); break;
                case 2: this.ExportOutputData0(writer, inputsVM, 2); break;
                case 3: this.ExportOutputData1(writer, inputsVM); break;
                case 4: this.ExportOutputData1(writer, inputsVM); break;
                case 5: this.ExportOutputData1(writer, inputsVM); break;
                case 6: this.ExportOutputData2(writer, inputsVM); break;
                case 7: this.ExportOutputData2(writer, inputsVM); break;
                default: this.ExportOutputData0(writer, inputsVM, 2); break;
            }
        }

        /// <summary>
        /// Each of the first limit words gets a "Control Data" header and 16 bit comments for the
        /// virtual inputs 16i to 16i + 15. Limit 2 covers 32 inputs and limit 4 covers 64.
        /// </summary>
        private void ExportOutputData0(XmlWriter writer, VirtualInputsVM inputsVM, int limit)
        {
            for (int i = 0; i < limit; i++)
            {
                this.WriteOperand(writer, i, "Control Data");

                for (int j = 0; j < 16; j++)
                {
                    writer.WriteStartElement("Comment");
                    string str = $".DATA[{i}].{j}";
                    writer.WriteAttributeString(OPERAND, str);
                    writer.WriteCData(this.GetVirtual(j + i * 16, inputsVM));
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Four control words, reserved words 4–7, the reset control word at RESET_CONTROL_WORD
        /// with empty symbol, reserved word 9 and the actuation code on word 10.
        /// </summary>
        private void ExportOutputData1(XmlWriter writer, VirtualInputsVM inputsVM)
        {
            this.ExportOutputData0(writer, inputsVM, 4);
            this.WriteReserved(writer, "reserved", 4, 8);
            this.WriteVRCD(writer, inputsVM, VirtualInputsVM.RESET_CONTROL_WORD, "Control Data", string.Empty);
            this.WriteOperand(writer, 9, "reserved");
            WriteOperand(writer, 10, "Actuation Code");
        }

        /// <summary>
        /// Adds words 11–13, the same request words that ExportInputIsdData writes to the CSV.
        /// </summary>
        private void ExportOutputData2(XmlWriter writer, VirtualInputsVM inputsVM)
        {
            this.ExportOutputData1(writer, inputsVM);
            this.WriteOperand(writer, 11, "ISD Read Request");
            this.WriteOperand(writer, 12, "ISD Chain Requested");
            this.WriteOperand(writer, 13, "ISD Device Requested");
        }

        /// <summary>
        /// Returns the full name of the first virtual input whose BitIndex matches. With none, it
        /// returns "Virtual Input" followed by the number counted from 1 and " On/Off"; for
        /// example, bit 0 gives "Virtual Input1 On/Off".
        /// </summary>
        private string GetVirtual(int index, VirtualInputsVM inputsVM)
        {
            string str = "";
            foreach (VirtualInputVM item in inputsVM.Inputs)
            {
                if (item.BitIndex == index)
                {
                    str = item.Element.FullName;
                    break;
                }
            }
            str = str == string.Empty ? "Virtual Input" + (index + 1).ToString() + " On/Off" : str;
            return str;
        }

        /// <summary>
        /// The log
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    }
}
