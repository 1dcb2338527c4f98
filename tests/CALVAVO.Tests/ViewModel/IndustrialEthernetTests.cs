/*
 * Exercises the Industrial Ethernet view models through RootVM on one fixed project, checking the
 * EtherNet/IP, Modbus and PCCC tables, the CSV, L5X and Profinet exports, and the ISD page. xUnit
 * builds a new instance for each test, so every test gets its own project, RootVM and temporary
 * file. The constructor fills the project before RootVM takes it as Model. Some tests then change
 * the project afterwards to show that the view models follow it. The exports write to the file
 * that TestDialogs offers as the save target. Each test reads that file back and checks the tags
 * and comments in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CALVAVO.Device;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.Property;
using CALVAVO.Model.Property.Selections;
using CALVAVO.Model.Property.Selections.ProfinetLocation;
using CALVAVO.Tests.Model;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.IndustrialEthernet;
using Xunit;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>
    /// The Industrial Ethernet tab and the ISD page of a project through RootVM: outputs VO1
    /// ("Door"), VO18 ("Remote", sent from a virtual input) and VO71 ("Late"), the virtual input
    /// "Start" on bit 2; the exports write to a temporary file the test reads back.
    /// </summary>
    [Collection("RootVM")]
    public class IndustrialEthernetTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps one test's export from being read by another, and Dispose
        /// removes the file again.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "calvavo-ie-" + Guid.NewGuid().ToString("N"));
        private readonly Project _project = ProjectFactory.NewProject(ModuleType.SC26_2);
        private readonly RootVM _root;

        public IndustrialEthernetTests()
        {
            // Ethernet is switched on before RootVM is built, so the IE tab starts enabled, as the
            // first test asserts.
            _project.EthernetProperties.EthernetSettings.EthernetEnabled = true;
            // The virtual input sits on bit index 2, which is why the L5X output tag names bit 2
            // of DATA[0] "Start".
            var start = new VirtualNonSafetyInput(ElementType.RobotOrPlcSignal, new Owner(
                new TextString(PropertyType.Name, "Start"), new Integer(PropertyType.VirtualInputBitIndex, 2, 0, 63)));
            _project.VirtualNonSafetyInputs.Add(start);
            AddOutput("Door", 0, ElementType.IndependentInput, null);
            // Output number 17 with "Start" as its source is shown as VO18, and as word 1 bit 1,
            // since 17 = 1 × 16 + 1.
            AddOutput("Remote", 17, ElementType.Type25, start);
            // Number 70 is word 4 bit 6 (70 = 4 × 16 + 6), which only layouts with more than 64
            // outputs reach.
            AddOutput("Late", 70, ElementType.Type25, null);
            // The SaveFile that TestDialogs returns makes every export command write to _file
            // without asking.
            _root = new RootVM(new TestSettings(), new TestDialogs { SaveFile = new FileInfo(_file) }) { Model = _project };
        }

        public void Dispose()
        {
            // RootVM is disposed before the file is removed; File.Delete does not throw when no
            // export was made.
            _root.Dispose();
            File.Delete(_file);
        }

        [Fact]
        public void TheEtherNetIPTableGivesEachOutputItsWordsAndBits()
        {
            IndustrialEthernetVM ie = _root.IE;
            Assert.True(ie.IsEthernetEnabled);
            // Data is indexed by output number rather than by position, so entries 0, 17 and 70
            // are the three outputs added.
            EIPAssData door = ie.EIPAssemblies.Data[0], remote = ie.EIPAssemblies.Data[17], late = ie.EIPAssemblies.Data[70];

            // DataPopulated keeps only the entries that hold an output, in number order.
            Assert.Equal(new[] { 0, 17, 70 }, ie.EIPAssemblies.DataPopulated.Select(d => d.Index));
            // "1:1" is word:bit for number 17. FF and FI are null because an output sent from a
            // virtual input has no fault data.
            Assert.Equal(new object[] { "VO18", "1:1", null, null }, new object[] { remote.VSO, remote.VOS, remote.FF, remote.FI });
            Assert.Equal("Remote", remote.LabelFunction.Translate(Language.Translations.EnglishCulture));
            // Only the 256-output layout (FID2) reaches VO71.
            Assert.Equal(new object[] { null, "4:6", "20:6" }, new object[] { late.VOS, late.ProtocolData.EIPAss_StatFID2, late.ProtocolData.EIPAss_FaultFlagFID2 });
            // EtherNet/IP gives fault data to the Type25/26/32 and start behaviour outputs only.
            Assert.Equal(new object[] { "0:0", null }, new object[] { door.VOS, door.FF });
        }

        [Fact]
        public void TheCsvExportListsTheOutputsOfTheConnectionChosen()
        {
            _root.IE.ControllerName = "Cell1";
            // ExportInstance picks the connection to export. Index 0 is the 64-output connection
            // described below.
            _root.IE.ExportInstance = 0;
            _root.IE.ExportCsvCommand.Execute(null);

            // A plain comma split is enough because none of the names or texts in this project
            // contain a comma.
            string[][] lines = File.ReadAllLines(_file).Select(l => l.Split(',')).ToArray();
            Assert.Equal(new[] { "TAG", "", "Cell1:I1", "Northwind SafetyController", "AB:ETHERNET_MODULE_INT_16Bytes:I:0", "", "(ExternalAccess := Read/Write)" }, lines[0]);
            // Column 5 holds the tag operand and column 3 the comment; a repeated operand would
            // make ToDictionary throw.
            Dictionary<string, string> comments = lines.Skip(1).Where(l => l[0] == "COMMENT").ToDictionary(l => l[5], l => l[3]);
            // Door is number 0, so it is bit 0 of DATA[0]; Remote, number 17, is bit 1 of DATA[1].
            Assert.Equal("Door", comments["Cell1:I1.DATA[0].0"]);
            Assert.Equal("Remote", comments["Cell1:I1.DATA[1].1"]);
            // Instance 100 carries 64 outputs: VO71 and the ISD data stay out.
            Assert.DoesNotContain("Late", comments.Values);
            // Fixing the row count catches an extra row even when its text is not "Late".
            Assert.Equal(7, lines.Length);
        }

        [Fact]
        public void TheL5XExportDescribesTheModuleAndBothTags()
        {
            _root.IE.ControllerName = "Cell1";
            // Instance index 5 is a different connection from the CSV test: it carries VO71 and
            // writes its own connection points.
            _root.IE.ExportInstance = 5;
            _root.IE.ExportL5XCommand.Execute(null);

            XElement module = XDocument.Load(_file).Root.Element("Module");
            Assert.Equal("192.168.0.254", module.Element("Ports").Element("Port").Attribute("Address").Value);
            XElement connection = module.Descendants("Connection").Single();
            Assert.Equal(new[] { "103", "113" }, new[] { connection.Attribute("InputCxnPoint").Value, connection.Attribute("OutputCxnPoint").Value });
            // Builds an operand-to-comment map for one of the connection's tags; operands are
            // relative to the tag, such as ".DATA[0].0".
            Func<string, Dictionary<string, string>> comments = tag => connection.Element(tag).Descendants("Comment")
                .ToDictionary(c => c.Attribute("Operand").Value, c => c.Value);
            Dictionary<string, string> input = comments("InputTag"), output = comments("OutputTag");
            // In this connection VO71 is reached: 70 = 4 × 16 + 6 puts "Late" on bit 6 of DATA[4].
            Assert.Equal(new[] { "Door", "Late", "VO2_Fault" }, new[] { input[".DATA[0].0"], input[".DATA[4].6"], input[".DATA[16].1"] });
            Assert.Equal("35", connection.Element("InputTag").Descendants("ArrayMember").Single().Attribute("Dimensions").Value);
            // Bit 3 holds no virtual input of the project, so it gets the default text, numbered
            // from one as "Virtual Input4".
            Assert.Equal(new[] { "Start", "Virtual Input4 On/Off", "Actuation Code" }, new[] { output[".DATA[0].2"], output[".DATA[0].3"], output[".DATA[10]"] });
        }

        [Fact]
        public void TheModbusAndPcccTablesFollowTheProject()
        {
            ModbusData door = _root.IE.Modbus.Data[0];
            // Door is output 0, so every column holds the first address of its block; a shift in
            // any block changes one of these strings.
            Assert.Equal(new[] { "1", "1:0", "65", "5:0", "41" }, new[] { door.VOSDiscrete, door.VOS3X4X, door.FFDiscrete, door.FF3X4X, door.FI3X4X });
            PCCCData pccc = _root.IE.PCCC.Data[0];
            Assert.Equal(new[] { "N7:0/0", "N7:4/0", "N7:40" }, new[] { pccc.VOS, pccc.FF, pccc.FI });
            // An output sent from a virtual input has no fault data.
            Assert.Null(_root.IE.Modbus.Data[17].FFDiscrete);

            // The output is added after RootVM took the model, so both tables pick it up from the
            // project's collection without reloading.
            AddOutput("Added", 5, ElementType.Type25, null);
            Assert.True(_root.IE.Modbus.Data[5].HasItem);
            Assert.True(_root.IE.PCCC.Data[5].HasItem);
        }

        [Fact]
        public void AProfinetCellAddsAVirtualStatusOutputThere()
        {
            // Location index 9 and slot index 2 are bit 9 and slot 3 in the tag check at the end.
            ProfinetLocationVM cell = _root.IE.Profinet.ProfinetLocationIndexes[9].Slots[2];
            Assert.True(cell.IsEmpty);

            // Editing an empty cell opens the add dialog on the dialog stack rather than an edit
            // dialog.
            cell.EditCommand.Execute(null);
            AddVSOVM add = Assert.IsType<AddVSOVM>(_root.DialogStack.Last());
            add.Selected = _project.VirtualNonSafetyInputs.First();
            add.AddCommand.Execute(null);

            // The new output is appended to the project's list, so Last() is the one the dialog
            // created.
            VirtualStatusOutput added = _project.VirtualStatusOutputs.Last();
            Assert.Equal(cell.Location, added.Properties.ProfinetLocation.Value);
            Assert.False(cell.IsEmpty);
            Assert.Equal(added, cell.StatusOutput);
            // Adding closes the dialog, so it is taken off the stack.
            Assert.DoesNotContain(add, _root.DialogStack);

            // The tag table puts slot 3 four bytes per slot after the start: bit 9 is %I109.1.
            _root.IE.ControllerName = "Cell1";
            // Traced with start 100: slot index 2 adds 2 × 4 = 8 bytes and bit 9 is byte 1 bit 1,
            // giving 100 + 8 + 1 = %I109.1.
            _root.IE.ProfinetAddress = "100";
            _root.IE.ExportProfinetCommand.Execute(null);
            // Single() also checks that this output is the only tag, since no ISD chain holds
            // devices here.
            XElement tag = XDocument.Load(_file).Root.Elements("Tag").Single();
            Assert.Equal(new[] { "%I109.1", "Cell1 " + added.FullName }, new[] { tag.Attribute("addr").Value, tag.Value });
        }

        [Fact]
        public void TheIsdPageListsTheChainsAndTheirDevices()
        {
            // The names and chains are changed on the project directly, so no change message
            // reaches RootVM.
            _project.ISDDeviceNames[0] = "Left";
            _project.ISDDeviceNames[1] = "Right";
            _project.ISDInputsArr[0].AddRange(new[] { new ISDInput("Gate", IsdNodeType.SafeGuard), new ISDInput("Stop", IsdNodeType.EmergencyStop) });
            _project.ISDInputsArr[1].Add(new ISDInput("Box", IsdNodeType.OptoSafetySensor));
            // Setting Model to null and back makes RootVM build the ISD page again from the edited
            // project.
            _root.Model = null;
            _root.Model = _project;

            IsdVM isd = _root.Isd;
            Assert.True(isd.IsVisible);
            IsdPageVM page = isd.CurrentPage;
            Assert.Equal(new[] { "Left", "Right" }, new[] { page.Channel0Name, page.Channel1Name });
            Assert.Equal(new[] { "Gate", "Stop" }, page.Channel0.Select(d => d.Name));
            Assert.Equal(IsdNodeType.OptoSafetySensor, page.Channel1.Single().Type);
            // Back is disabled on the first page.
            Assert.False(isd.BackCommand.CanExecute(null));

            // While the page is shown, a chain's change reaches it.
            _root.CurrentTabIndex = (int)PageEnum.ConfigisdPage;
            // RemoveAt(1) drops "Stop", and OnIsdChanged(0) reports the change for chain index 0.
            // The page object taken before then shows only "Gate".
            _project.ISDInputsArr[0].RemoveAt(1);
            _project.OnIsdChanged(0);
            Assert.Equal("Gate", page.Channel0.Single().Name);

            // Forward moves to page 2, where chain 0 is not shown.
            isd.ForwardCommand.Execute(null);
            Assert.Equal(2, isd.CurrentPage.PageNumber);
            Assert.False(isd.CurrentPage.Channel0Visible);
        }

        [Fact]
        public void TheProfinetIsdTagsOfChainThreeNameItsDevices()
        {
            // Gate is on chain index 0 and Lift on index 2, so the tag prefixes number the chains
            // from one: ISD1 and ISD3.
            _project.ISDInputsArr[0].Add(new ISDInput("Gate", IsdNodeType.SafeGuard));
            _project.ISDInputsArr[2].Add(new ISDInput("Lift", IsdNodeType.SafeGuard));
            _root.IE.ControllerName = "Cell1";
            // No ProfinetAddress is set here; these checks look only at the text of the tags.
            _root.IE.ExportProfinetCommand.Execute(null);

            string[] tags = XDocument.Load(_file).Root.Elements("Tag").Select(t => t.Value).ToArray();
            Assert.Contains(tags, t => t.StartsWith("ISD1 Gate "));
            Assert.Contains(tags, t => t.StartsWith("ISD3 Lift "));
            // Checks that a device is named under its own chain only and does not appear under
            // another.
            Assert.DoesNotContain(tags, t => t.StartsWith("ISD3 Gate "));
        }

        private void AddOutput(string name, int number, ElementType type, CALVAVO.Model.Element.Base source)
        {
            // Every output gets a selector for its source and an empty Profinet location, which is
            // why Profinet cell [9][2] starts empty.
            _project.VirtualStatusOutputs.Add(new VirtualStatusOutput(type, new Owner(
                new TextString(PropertyType.Name, name), new Integer(PropertyType.VirtualStatusOutputNumber, number, 0, 255),
                new InputSelector(source), new ProfinetLocationSelection(null))));
        }
    }
}
