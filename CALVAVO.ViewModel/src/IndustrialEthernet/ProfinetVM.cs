#region Using Directives

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using log4net;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;

using CALVAVO.Common.Collections;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;
using CALVAVO.XM;

#pragma warning disable 1591 // missing XML comment for publicly visible type or member

#endregion

namespace CALVAVO.ViewModel.IndustrialEthernet
{
    public class ProfinetVM : ViewModelBase
    {
        private readonly Model.Project _project;
        private readonly ReadOnlyLockedCollection<ProfinetLocationVM> _LocationVMs;
        private readonly ReadOnlyLockedCollection<ProfinetLocationIndexVM> _LocationIndexVMs;

        private const String NAME_COLUMN = "Name";
        private const String PATH_COLUMN = "Path";
        private const String DATATYPE_COLUMN = "Datatype";
        private const String LOGICAL_ADDRESS_COLUMN = "Logical Address";
        private const String COMMENT_COLUMN = "Comment";
        private const String BIT_DATATYPE = "Bool";
        private const String EMPTY_STRING = "";

        //%IWxx.
        private const String ADDRESS_PREFIX_STRING = "%I";

        //%IDxx.
        private const String UDINT_DATATYPE = "UDInt";
        private const String UINT_DATATYPE = "Uint";
        private const String USINT_DATATYPE = "USInt";
        private const String UDINT_PREFIX = "%ID";

        //%IBxx.
        private const String USINT_PREFIX = "%IB";

        //%IWxx.0
        private const String BANNER_CONTROL_DATATYPE = "\"Banner_SC_SiRF_Control\"";

        //%IWxx.0
        private const String BANNER_RESPONSE_DATATYPE = "\"Banner_SC_SiRF_Response\"";

        //Base Tag Attribute
        private const String TAG_STRING = "Tag";
        /// <summary>
        /// Attribute names shared by every Tag element the writers emit.
        /// </summary>
        private const String TYPE_STRING = "type";
        private const String HMIVISIBLE_STRING = "hmiVisible";
        private const String HMIWRITEABLE_STRING = "hmiWriteable";
        private const String HMIACCESSIBLE_STRING = "hmiAccessible";
        private const String RETAIN_STRING = "retain";
        private const String REMARK_STRING = "remark";
        private const String ADDR_STRING = "addr";
        /// <summary>
        /// Every writer emits hmiVisible, hmiWriteable and hmiAccessible as True, retain as False
        /// and an empty remark.
        /// </summary>
        private const String BOOL_TRUE_STRING = "True";
        private const String BOOL_FALSE_STRING = "False";

        public ProfinetVM(Model.Project project)
        {
            _project = project;
            // Must be assigned before _LocationIndexVMs, because each index row finds its cells
            // through ProfinetLocations.
            _LocationVMs = new ReadOnlyLockedCollection<ProfinetLocationVM>(
                _project.QueryAllProfinetLocations().Select(pl => new ProfinetLocationVM(this, pl)));
            _LocationIndexVMs = new ReadOnlyLockedCollection<ProfinetLocationIndexVM>(
                Enumerable.Range(0, 32)
                            .Select(i => new ProfinetLocationIndexVM(this, i)));
        }

        public Model.Project Project { get { return _project; } }

        public KeyTextVM Name
        {
            // A new KeyTextVM is created on each read.
            get { return new KeyTextVM(TextKey.STR_XIO_PROFINET); }
        }

        public override string ToString()
        {
            return GetType().Name;
        }

        public int Rows
        {
            get { return 34; }
        }

        public int Columns
        {
            get { return 13; }
        }

        public IBulkObservableCollection<ProfinetLocationVM> ProfinetLocations
        {
            get { return _LocationVMs; }
        }

        public IBulkObservableCollection<ProfinetLocationIndexVM> ProfinetLocationIndexes
        {
            get { return _LocationIndexVMs; }
        }

        /// <summary>
        /// Writes one Bool tag per occupied grid cell; each slot takes 32 bits, or 4 bytes,
        /// starting at the parsed address.
        /// </summary>
        public void ExportDataAsXML(XmlWriter w, String controllerName, String address)
        {
            int addressVal;

            // A non-numeric address leaves the writer untouched.
            if (!Int32.TryParse(address, out addressVal))
            {
                //Fail to parse integer, return.
                return;
            }

            // Cell labels are translated with the current-language culture from RootVM.
            var culture = RootVM.CurrentLanguage;

            //Scan through Bit/Bytes
            for (int j = 0; j < 12; j++)
            {
                foreach (var bitIdx in _LocationIndexVMs)
                {
                    // Slots[j] is slot j+1 of this bit row, so j matches the 4-byte block being
                    // written.
                    var slotVM = bitIdx.Slots[j];
                    if (!slotVM.IsEmpty)
                    {
                        String str1 = String.Format("{0} {1}", controllerName, slotVM.ButtonContent.Translate(culture));
                        // Byte is the slot base plus bit/8 and bit is bit%8; with address 100,
                        // slot 3 (j=2) has base 108, and bit 13 gives %I109.5.
                        String str3 = String.Format("{0}{1}.{2}", ADDRESS_PREFIX_STRING, addressVal+(slotVM.Bit / 8), slotVM.Bit % 8);

                        w.WriteStartElement(TAG_STRING);
                        w.WriteAttributeString(TYPE_STRING, BIT_DATATYPE);
                        w.WriteAttributeString(HMIVISIBLE_STRING, BOOL_TRUE_STRING);
                        w.WriteAttributeString(HMIWRITEABLE_STRING, BOOL_TRUE_STRING);
                        w.WriteAttributeString(HMIACCESSIBLE_STRING, BOOL_TRUE_STRING);
                        w.WriteAttributeString(RETAIN_STRING, BOOL_FALSE_STRING);
                        w.WriteAttributeString(REMARK_STRING, string.Empty);
                        w.WriteAttributeString(ADDR_STRING, str3);
                        w.WriteValue(str1);
                        w.WriteEndElement();
                    }
                }
                // Moves the base to the next slot's 4 bytes.
                addressVal = addressVal + 4;
            }
        }
        /// <summary>
        /// Writes the ISD chain block: device counts, 48 bytes of per-device status bits and status
        /// words for two chains per pass.
        /// </summary>
        public void ExportDataIsdAsXml(XmlWriter w, String controllerName, String address)
        {
            int addressVal;

            if (!Int32.TryParse(address, out addressVal))
            {
                //Fail to parse integer, return.
                return;
            }

            // Without ISD data nothing is written.
            if ((_project.ISDInputs == null) || (_project.ISDDeviceNames == null))
            {
                return;
            }

            // An empty stored name falls back to ISD1/ISD2; the lookups read ISDDeviceNames[0..3]
            // and ISDInputsArr[0..3], so those entries must exist.
            String defaultDeiceName1 = (_project.ISDDeviceNames[0] == "") ? "ISD1" : _project.ISDDeviceNames[0];
            String defaultDeiceName2 = (_project.ISDDeviceNames[1] == "") ? "ISD2" : _project.ISDDeviceNames[1];

            // One pass (chains 0 and 1) for an SC10 controller, otherwise two passes (chains 0–3).
            int iteration = this.RootVM.IsSC10 ? 1 : 2;

            int hmiIncVal = 0;

            for (int i = 0; i < iteration; i++)
            {
                if (i == 1)
                {
                    defaultDeiceName1 = (_project.ISDDeviceNames[2] == "") ? "ISD3" : _project.ISDDeviceNames[2];
                    defaultDeiceName2 = (_project.ISDDeviceNames[3] == "") ? "ISD4" : _project.ISDDeviceNames[3];

                    // The second pass continues directly after the first pass's status words, at
                    // start + 64.
                    addressVal = hmiIncVal;
                }

                //Total Detected ISD Devices
                WriteUDSintAsXml(w, addressVal, defaultDeiceName1, "Number of ISD Devices", USINT_DATATYPE, USINT_PREFIX);
                addressVal = addressVal + 4;
                WriteUDSintAsXml(w, addressVal, defaultDeiceName2, "Number of ISD Devices", USINT_DATATYPE, USINT_PREFIX);
                addressVal = addressVal + 4;

                //48 Boolean Registers (12 lot x 4 byte)
                hmiIncVal = WriteIsdBoolAsXml(w, addressVal, controllerName, defaultDeiceName1, defaultDeiceName2, 2 * i);

                //Map the status
                WriteUDSintAsXml(w, hmiIncVal, defaultDeiceName1, "Series Status", UDINT_DATATYPE, UDINT_PREFIX);
                hmiIncVal = hmiIncVal + 4;
                WriteUDSintAsXml(w, hmiIncVal, defaultDeiceName2, "Series Status", UDINT_DATATYPE, UDINT_PREFIX);
                hmiIncVal = hmiIncVal + 4;
            }
        }
        /// <summary>
        /// Writes three Uint acknowledge words at %IW start, start+2 and start+4, then 18 single
        /// bytes from %IB start+6.
        /// </summary>
        public void ExportIsdResponsesAsXml(XmlWriter w, String controllerName, String address)
        {
            int addressVal;

            if (!Int32.TryParse(address, out addressVal))
            {
                //Fail to parse integer, return.
                return;
            }

            WriteXMLElement2(w, addressVal, "%IW", controllerName, "ISD Read Request Ack", UINT_DATATYPE);
            addressVal = addressVal + 2;
            WriteXMLElement2(w, addressVal, "%IW", controllerName, "ISD Chain Requested Ack", UINT_DATATYPE);
            addressVal = addressVal + 2;
            WriteXMLElement2(w, addressVal, "%IW", controllerName, "ISD Device Requested Ack", UINT_DATATYPE);
            addressVal = addressVal + 2;
            for (int i = 0; i < 18; i++)
            {
                // Byte labels are numbered 1–18 while addresses run from start+6 to start+23.
                WriteXMLElement2(w, addressVal + i, USINT_PREFIX, controllerName, "ISD Individual Device-Specific Data Byte" + (i + 1).ToString(), "Byte");
            }
        }
        /// <summary>
        /// Writes one Tag whose addr is symbol and byte address with no bit part, and whose text is
        /// the controller name, a space and the tag label.
        /// </summary>
        private void WriteXMLElement2(XmlWriter w, int address, String symbol, String controller, String tag, String datatype)
        {
            String str1 = String.Format("{0} {1}", controller, tag);
            String str2 = String.Format("{0}{1}", symbol, address);

            w.WriteStartElement(TAG_STRING);
            w.WriteAttributeString(TYPE_STRING, datatype);
            w.WriteAttributeString(HMIVISIBLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(HMIWRITEABLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(HMIACCESSIBLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(RETAIN_STRING, BOOL_FALSE_STRING);
            w.WriteAttributeString(REMARK_STRING, string.Empty);
            w.WriteAttributeString(ADDR_STRING, str2);
            w.WriteValue(str1);
            w.WriteEndElement();
        }
        /// <summary>
        /// Writes three Uint request words on the output side, at %QW start, start+2 and start+4.
        /// </summary>
        public void ExportIsdRequestsAsXml(XmlWriter w, String controllerName, String address)
        {
            int addressVal;

            if (!Int32.TryParse(address, out addressVal))
            {
                //Fail to parse integer, return.
                return;
            }

            WriteXMLElement2(w, addressVal, "%QW", controllerName, "ISD Read Request", UINT_DATATYPE);
            addressVal = addressVal + 2;
            WriteXMLElement2(w, addressVal, "%QW", controllerName, "ISD Chain Requested", UINT_DATATYPE);
            addressVal = addressVal + 2;
            WriteXMLElement2(w, addressVal, "%QW", controllerName, "ISD Device Requested", UINT_DATATYPE);
        }
        /// <summary>
        /// Writes one 32-byte block per chain for eight chains; the ISD data is checked before the
        /// address is parsed.
        /// </summary>
        public void ExportIsdEightChainsAsXml(XmlWriter w, String controllerName, String addressStr)
        {
            if ((_project.ISDInputs == null) || (_project.ISDDeviceNames == null))
            {
                return;
            }

            int addressVal;
            if (!Int32.TryParse(addressStr, out addressVal))
            {
                //Fail to parse integer, return.
                return;
            }

            for (int i = 0; i < 8; i++)
            {
                // An empty stored name falls back to ISD1…ISD8; ISDDeviceNames and ISDInputsArr
                // must have eight entries.
                String defaultDeiceName = (_project.ISDDeviceNames[i] == "") ? "ISD" + (i + 1).ToString() : _project.ISDDeviceNames[i];

                WriteUDSintAsXml(w, addressVal, defaultDeiceName, "Number of ISD Devices", USINT_DATATYPE, USINT_PREFIX);
                addressVal = addressVal + 4;

                //Get Device Name
                String[] deviceNames = new string[32];
                // Starts from Device1…Device32 so that unconfigured positions still get a label.
                PopulateDeviceNames(deviceNames);

                // Overwrites the placeholders with the chain's node names in order; a chain with
                // more than 32 inputs would run past the array and throw IndexOutOfRangeException.
                for (int j = 0; j < _project.ISDInputsArr[i].Count; j++)
                {
                    deviceNames[j] = _project.ISDInputsArr[i].ElementAt(j).NodeName;
                }

                //ISD Faulted
                WriteIsdBoolIndividualAsXml(w, addressVal, defaultDeiceName, deviceNames, 32, TextKey.STR_ISD_FAULT);
                addressVal = addressVal + 4;

                //ISD Full Feature Enable
                WriteIsdBoolIndividualAsXml(w, addressVal, defaultDeiceName, deviceNames, 32, TextKey.STR_ISD_CONFIGURED_ACCESS);
                addressVal = addressVal + 4;

                //ISD Read Enable
                WriteIsdBoolIndividualAsXml(w, addressVal, defaultDeiceName, deviceNames, 32, TextKey.STR_ISD_BASE_ACCESS);
                addressVal = addressVal + 4;

                //ISD Present
                WriteIsdBoolIndividualAsXml(w, addressVal, defaultDeiceName, deviceNames, 32, TextKey.STR_ISD_PRESENCE);
                addressVal = addressVal + 4;

                //ISD Local Shorted
                WriteIsdBoolIndividualAsXml(w, addressVal, defaultDeiceName, deviceNames, 32, TextKey.STR_ISD_LOCAL_SHORTED);
                addressVal = addressVal + 4;

                //ISD Voltage Range Error
                WriteIsdBoolIndividualAsXml(w, addressVal, defaultDeiceName, deviceNames, 32, TextKey.STR_ISD_VOLT_RANGE_ERROR);
                addressVal = addressVal + 4;

                // The status word sits at chain start +28, so the next chain starts 32 bytes
                // later; with start 200, chain 2 starts at 232.
                WriteUDSintAsXml(w, addressVal, defaultDeiceName, "Series Status", UDINT_DATATYPE, UDINT_PREFIX);
                addressVal = addressVal + 4;
            }
        }
        /// <summary>
        /// Writes 32 Byte tags at %IB start through start+31, labelled 1–32.
        /// </summary>
        public void ExportIsdDetectedDevicesAsXml(XmlWriter w, String controllerName, String address)
        {
            int addressVal;

            if (!Int32.TryParse(address, out addressVal))
            {
                //Fail to parse integer, return.
                return;
            }

            for (int i = 0; i < 32; i++)
            {
                WriteXMLElement2(w, addressVal + i, USINT_PREFIX, controllerName, "List of Detected ISD Devices on a Chain Byte" + (i + 1).ToString(), "Byte");
            }
        }
        /// <summary>
        /// Writes one Uint output-word tag labelled by a translated key, and returns the next word
        /// address (address+2) so calls can be chained.
        /// </summary>
        private int WriteQWordAsXml(XmlWriter w, int address, string controllerName, string channelname, TextKey textKey)
        {
            var culture = Translations.GetCultureInfo();

            String str1 = String.Format("{0} {1}", controllerName, TextVM.Create(textKey).Translate(culture));
            String str3 = String.Format("{0}{1}", "%QW", address);

            w.WriteStartElement(TAG_STRING);
            w.WriteAttributeString(TYPE_STRING, UINT_DATATYPE);
            w.WriteAttributeString(HMIVISIBLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(HMIWRITEABLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(HMIACCESSIBLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(RETAIN_STRING, BOOL_FALSE_STRING);
            w.WriteAttributeString(REMARK_STRING, string.Empty);
            w.WriteAttributeString(ADDR_STRING, str3);
            w.WriteValue(str1);
            w.WriteEndElement();

            return (address + 2);
        }
        /// <summary>
        /// Writes one Tag with caller-chosen type and address prefix; the text is the input name
        /// and the contents string, without a bit part.
        /// </summary>
        private void WriteUDSintAsXml(XmlWriter w, int address, string inputName, string contents, string type, string prefix)
        {
            String str1 = String.Format("{0} {1}", inputName, new StringTextVM(contents).ToString());
            String str3 = String.Format("{0}{1}", prefix, address);

            w.WriteStartElement(TAG_STRING);
            w.WriteAttributeString(TYPE_STRING, type);
            w.WriteAttributeString(HMIVISIBLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(HMIWRITEABLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(HMIACCESSIBLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(RETAIN_STRING, BOOL_FALSE_STRING);
            w.WriteAttributeString(REMARK_STRING, string.Empty);
            w.WriteAttributeString(ADDR_STRING, str3);
            w.WriteValue(str1);
            w.WriteEndElement();
        }
        /// <summary>
        /// Writes a tag at bit 0 of the given byte (for example %I40.0), with the caller's type and
        /// an address prefix that defaults to %I.
        /// </summary>
        public void WriteBannerAsXml(XmlWriter w, int address, string controllerName, TextKey textKey, string type, string prefix = ADDRESS_PREFIX_STRING)
        {
            var culture = Translations.GetCultureInfo();

            String str1 = String.Format("{0} {1}", controllerName, TextVM.Create(textKey).Translate(culture));
            String str3 = String.Format("{0}{1}.0", prefix, address);

            w.WriteStartElement(TAG_STRING);
            w.WriteAttributeString(TYPE_STRING, type);
            w.WriteAttributeString(HMIVISIBLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(HMIWRITEABLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(HMIACCESSIBLE_STRING, BOOL_TRUE_STRING);
            w.WriteAttributeString(RETAIN_STRING, BOOL_FALSE_STRING);
            w.WriteAttributeString(REMARK_STRING, string.Empty);
            w.WriteAttributeString(ADDR_STRING, str3);
            w.WriteValue(str1);
            w.WriteEndElement();
        }

        /// <summary>
        /// Fills the first 32 entries, so the array must be at least that long.
        /// </summary>
        private void PopulateDeviceNames(string[] names)
        {
            for (int i = 0; i < 32; i++)
            {
                names[i] = "Device" + (i + 1).ToString();
            }
        }
        /// <summary>
        /// Writes 12 interleaved 4-byte bool blocks for a pair of chains (the first chain's block,
        /// then the second's, for each of six status kinds) and returns init_address+48.
        /// </summary>
        private int WriteIsdBoolAsXml(XmlWriter w, int init_address, string controllerName, string channel1, string channel2, int chain)
        {
            var address = init_address;

            String[] deviceNames1 = new string[32];
            String[] deviceNames2 = new string[32];

            PopulateDeviceNames(deviceNames1);
            PopulateDeviceNames(deviceNames2);

            // Node names replace placeholders in order; each chain of the pair must have at most
            // 32 inputs.
            for (int i = 0; i < _project.ISDInputsArr[chain].Count; i++)
            {
                deviceNames1[i] = _project.ISDInputsArr[chain].ElementAt(i).NodeName;
            }
            for (int i = 0; i < _project.ISDInputsArr[chain + 1].Count; i++)
            {
                deviceNames2[i] = _project.ISDInputsArr[chain + 1].ElementAt(i).NodeName;
            }

            //ISD Faulted
            WriteIsdBoolIndividualAsXml(w, address, channel1, deviceNames1, 32, TextKey.STR_ISD_FAULT);
            address = address + 4;
            WriteIsdBoolIndividualAsXml(w, address, channel2, deviceNames2, 32, TextKey.STR_ISD_FAULT);
            address = address + 4;

            //ISD Full Feature Enable
            WriteIsdBoolIndividualAsXml(w, address, channel1, deviceNames1, 32, TextKey.STR_ISD_CONFIGURED_ACCESS);
            address = address + 4;
            WriteIsdBoolIndividualAsXml(w, address, channel2, deviceNames2, 32, TextKey.STR_ISD_CONFIGURED_ACCESS);
            address = address + 4;


            //ISD Read Enable
            WriteIsdBoolIndividualAsXml(w, address, channel1, deviceNames1, 32, TextKey.STR_ISD_BASE_ACCESS);
            address = address + 4;
            WriteIsdBoolIndividualAsXml(w, address, channel2, deviceNames2, 32, TextKey.STR_ISD_BASE_ACCESS);
            address = address + 4;

            //ISD Present
            WriteIsdBoolIndividualAsXml(w, address, channel1, deviceNames1, 32, TextKey.STR_ISD_PRESENCE);
            address = address + 4;
            WriteIsdBoolIndividualAsXml(w, address, channel2, deviceNames2, 32, TextKey.STR_ISD_PRESENCE);
            address = address + 4;

            //ISD Local Shorted
            WriteIsdBoolIndividualAsXml(w, address, channel1, deviceNames1, 32, TextKey.STR_ISD_LOCAL_SHORTED);
            address = address + 4;
            WriteIsdBoolIndividualAsXml(w, address, channel2, deviceNames2, 32, TextKey.STR_ISD_LOCAL_SHORTED);
            address = address + 4;

            //ISD Voltage Range Error
            WriteIsdBoolIndividualAsXml(w, address, channel1, deviceNames1, 32, TextKey.STR_ISD_VOLT_RANGE_ERROR);
            address = address + 4;
            WriteIsdBoolIndividualAsXml(w, address, channel2, deviceNames2, 32, TextKey.STR_ISD_VOLT_RANGE_ERROR);
            address = address + 4;

            // Returned so that the caller can place its status words directly after the bit
            // blocks.
            return address;
        }
        /// <summary>
        /// Writes count Bool tags over consecutive bytes at 8 bits per byte; count 32 covers
        /// address through address+3, and deviceNames needs at least count entries.
        /// </summary>
        private void WriteIsdBoolIndividualAsXml(XmlWriter w, int address, string chainName, string[] deviceNames, int count, TextKey textKey)
        {
            var culture = Translations.GetCultureInfo();

            for (int i = 0; i < count; i++)
            {
                String deviceText = deviceNames[i] + " " + TextVM.Create(textKey).Translate(culture);
                String str1 = String.Format("{0} {1}", chainName, deviceText);
                // The bit part is i%8 and the byte advances after every eighth tag: with address
                // 50, i=10 gives %I51.2.
                String str3 = String.Format("{0}{1}.{2}", ADDRESS_PREFIX_STRING, address, i % 8);

                w.WriteStartElement(TAG_STRING);
                w.WriteAttributeString(TYPE_STRING, BIT_DATATYPE);
                w.WriteAttributeString(HMIVISIBLE_STRING, BOOL_TRUE_STRING);
                w.WriteAttributeString(HMIWRITEABLE_STRING, BOOL_TRUE_STRING);
                w.WriteAttributeString(HMIACCESSIBLE_STRING, BOOL_TRUE_STRING);
                w.WriteAttributeString(RETAIN_STRING, BOOL_FALSE_STRING);
                w.WriteAttributeString(REMARK_STRING, string.Empty);
                w.WriteAttributeString(ADDR_STRING, str3);
                w.WriteValue(str1);
                w.WriteEndElement();

                // Moves to the next byte after bit 7 has been written.
                if (i % 8 == 7)
                    address++;
            }
        }
    }


    /// <summary>
    /// One grid row: the cells of slots 1–12 that share one bit, exposed both as named properties
    /// and as an array.
    /// </summary>
    public class ProfinetLocationIndexVM : ViewModelBase
    {
        private readonly int _Bit;
        private readonly ProfinetLocationVM _slot1;
        private readonly ProfinetLocationVM _slot2;
        private readonly ProfinetLocationVM _slot3;
        private readonly ProfinetLocationVM _slot4;
        private readonly ProfinetLocationVM _slot5;
        private readonly ProfinetLocationVM _slot6;
        private readonly ProfinetLocationVM _slot7;
        private readonly ProfinetLocationVM _slot8;
        private readonly ProfinetLocationVM _slot9;
        private readonly ProfinetLocationVM _slot10;
        private readonly ProfinetLocationVM _slot11;
        private readonly ProfinetLocationVM _slot12;
        /// <summary>
        /// Index 0 holds slot 1; LoadSlots fills it.
        /// </summary>
        private readonly ProfinetLocationVM[] _slots = new ProfinetLocationVM[12];

        public ProfinetLocationIndexVM(ProfinetVM parent, int bit)
        {
            _Bit = bit;
            // First throws if no location matches a slot/bit pair, so the row cannot be built from
            // a partial location set.
            _slot1 = parent.ProfinetLocations.First(pl => pl.Slot == 1 && pl.Bit == bit);
            _slot2 = parent.ProfinetLocations.First(pl => pl.Slot == 2 && pl.Bit == bit);
            _slot3 = parent.ProfinetLocations.First(pl => pl.Slot == 3 && pl.Bit == bit);
            _slot4 = parent.ProfinetLocations.First(pl => pl.Slot == 4 && pl.Bit == bit);
            _slot5 = parent.ProfinetLocations.First(pl => pl.Slot == 5 && pl.Bit == bit);
            _slot6 = parent.ProfinetLocations.First(pl => pl.Slot == 6 && pl.Bit == bit);
            _slot7 = parent.ProfinetLocations.First(pl => pl.Slot == 7 && pl.Bit == bit);
            _slot8 = parent.ProfinetLocations.First(pl => pl.Slot == 8 && pl.Bit == bit);
            _slot9 = parent.ProfinetLocations.First(pl => pl.Slot == 9 && pl.Bit == bit);
            _slot10 = parent.ProfinetLocations.First(pl => pl.Slot == 10 && pl.Bit == bit);
            _slot11 = parent.ProfinetLocations.First(pl => pl.Slot == 11 && pl.Bit == bit);
            _slot12 = parent.ProfinetLocations.First(pl => pl.Slot == 12 && pl.Bit == bit);
            LoadSlots();
        }

        /// <summary>
        /// Copies the twelve readonly slot fields into _slots; repeated calls give the same
        /// contents.
        /// </summary>
        public void LoadSlots()
        {
            _slots[0] = _slot1;
            _slots[1] = _slot2;
            _slots[2] = _slot3;
            _slots[3] = _slot4;
            _slots[4] = _slot5;
            _slots[5] = _slot6;
            _slots[6] = _slot7;
            _slots[7] = _slot8;
            _slots[8] = _slot9;
            _slots[9] = _slot10;
            _slots[10] = _slot11;
            _slots[11] = _slot12;
        }
        public int Bit { get { return _Bit; } }
        /// <summary>
        /// Formats the bit as byte:bit, for example bit 13 as "1:5".
        /// </summary>
        public String ByteBit { get { return string.Format("{0}:{1}", _Bit / 8, _Bit % 8); } }
        public ProfinetLocationVM Slot1 { get { return _slot1; } }
        public ProfinetLocationVM Slot2 { get { return _slot2; } }
        public ProfinetLocationVM Slot3 { get { return _slot3; } }
        public ProfinetLocationVM Slot4 { get { return _slot4; } }
        public ProfinetLocationVM Slot5 { get { return _slot5; } }
        public ProfinetLocationVM Slot6 { get { return _slot6; } }
        public ProfinetLocationVM Slot7 { get { return _slot7; } }
        public ProfinetLocationVM Slot8 { get { return _slot8; } }
        public ProfinetLocationVM Slot9 { get { return _slot9; } }
        public ProfinetLocationVM Slot10 { get { return _slot10; } }
        public ProfinetLocationVM Slot11 { get { return _slot11; } }
        public ProfinetLocationVM Slot12 { get { return _slot12; } }
        /// <summary>
        /// Returns the live array; ExportDataAsXML reads Slots[j] as slot j+1.
        /// </summary>
        public ProfinetLocationVM[] Slots { get { return _slots; } }
    }
}
