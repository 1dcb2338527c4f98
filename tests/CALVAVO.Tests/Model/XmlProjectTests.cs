/*
 * Round-trips projects through XmlProject. A project is written to a MemoryStream with
 * CopyToStream, the stream is rewound, and a new XmlProject built on it is turned back into a
 * Project. The checks compare property owners with DoesValueMatch and element lists in order. They
 * also check that references in the read project point at its own modules and elements. Input that
 * is not XML, or XML without a controller, must end in XmlProjectParsingException.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CALVAVO.Device;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.Functional;
using CALVAVO.Model.Property;
using CALVAVO.Model.Services;
using CALVAVO.Networking;
using Xunit;
using ModuleDescriptor = CALVAVO.Model.ModuleDescriptor;

namespace CALVAVO.Tests.Model
{
    public class XmlProjectTests
    {
        [Fact]
        public void ProjectWrittenToXscReadsBackWithEveryPart()
        {
            // A value is set in each part the XML holds, so any part lost in writing or reading
            // fails a check below. The parts are project fields, Ethernet, Modbus, timeout, an
            // extra page, a delay, an expansion module with an input, a connection, a virtual
            // status output and an ISD device.
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2de);
            project.ProjectName = "Press line";
            project.ConfigurationName = "Cell 4";
            project.Author = "QA";
            EthernetSettings ethernet = project.EthernetProperties.EthernetSettings;
            ethernet.EthernetEnabled = true;
            ethernet.IPAddress = new IPv4Address(10, 0, 0, 7);
            ethernet.ControllerName = "Cell4";
            ethernet.LinkOption = LinkOptionType.FULL_DUPLEX_100_MBPS;
            project.EthernetProperties.ModbusSettings.NumericalFormat32Bit = NumericalFormat32Bit.LongIntegerToRegisterFirst;
            project.EthernetProperties.NetworkTimeout.Enabled = true;
            project.FunctionalPages.Add(new Page(2));
            project.SafetyOutputs[0].Properties.Delay.DelayType = DelayType.OFF_DELAY;
            project.SafetyOutputs[0].Properties.Delay.DelayValue = TimeSpan.FromMilliseconds(250);

            project.Modules.Add(new Module(1, ModuleDescriptor.Lookup(ModuleType.XS8si).CreateDefaultProperties()));
            Input input = ProjectFactory.AddInput(project, project.Modules.Last(), "ES1", 1, 2);
            ProjectFactory.Connect(project, input, project.SafetyOutputs[0]);
            project.VirtualStatusOutputs.Add(new VirtualStatusOutput(ElementType.UserOutput, new Owner(
                new TextString(PropertyType.Name, "VSO1", "VSO"), new Integer(PropertyType.VirtualStatusOutputNumber, 3, 1, 64))));
            project.ISDInputsArr[2].Add(new ISDInput("Door 1", IsdNodeType.SafeGuard));
            project.ISDDeviceNames[2] = "Door 1";
            // FeatureID is recalculated before writing, so the value compared afterwards reflects
            // the parts just added.
            project.FeatureIDRecalculate();

            var stream = new MemoryStream();
            new XmlProject(project).CopyToStream(stream);
            // Writing leaves the MemoryStream positioned at its end, so without the rewind the
            // reader would find no data.
            stream.Position = 0;
            Project read = new XmlProject(stream).ToProject();

            Assert.Equal(project.MasterId, read.MasterId);
            Assert.True(project.ProjectProperties.DoesValueMatch(read.ProjectProperties));
            Assert.True(project.EthernetProperties.DoesValueMatch(read.EthernetProperties));
            Assert.Equal("Cell4", read.EthernetProperties.EthernetSettings.ControllerName);
            Assert.Equal(project.Modules.Select(m => m.ModuleType), read.Modules.Select(m => m.ModuleType));
            Assert.Equal(project.FunctionalPages.Select(p => p.Number), read.FunctionalPages.Select(p => p.Number));

            // Elements are compared pairwise by position, so the reader must keep the order the
            // writer used.
            var written = project.Elements.ToList();
            var back = read.Elements.ToList();
            Assert.Equal(written.Select(e => e.GetType()), back.Select(e => e.GetType()));
            Assert.Equal(written.Select(e => e.FullName), back.Select(e => e.FullName));
            for (int index = 0; index < written.Count; index++)
            {
                Assert.Equal(written[index].Type, back[index].Type);
                Assert.True(written[index].Properties.DoesValueMatch(back[index].Properties), written[index].FullName);
            }
            Assert.Equal(TimeSpan.FromMilliseconds(250), read.SafetyOutputs[0].Properties.Delay.DelayValue);
            Assert.Equal(new[] { 1, 2 }, read.Inputs[0].TerminalUser.Terminals.Select(t => t.Number));
            // Assert.Same shows that terminal and parent-module references point at the read
            // project's own Module object, not merely an equal one.
            Assert.Same(read.Modules.Last(), read.Inputs[0].TerminalUser.Terminals[0].Module);
            Assert.Same(read.Modules.Last(), read.Inputs[0].ParentModule);

            Connection connection = Assert.Single(read.FunctionalConnections);
            // The single connection's nodes lead back through Owner.Parent to the read ES1 input
            // and the first safety output.
            Assert.Same(read.Inputs[0], connection.Output.Owner.Parent);
            Assert.Same(read.SafetyOutputs[0], connection.Input.Owner.Parent);
            Assert.Equal("Door 1", read.ISDInputsArr[2].Single().NodeName);
            Assert.Equal(IsdNodeType.SafeGuard, read.ISDInputsArr[2].Single().NodeType);
            Assert.Equal(project.ISDDeviceNames, read.ISDDeviceNames);
            Assert.Equal(project.FeatureID, read.FeatureID);
        }

        /// <summary>
        /// A PowerUpMode choice list added to a safety output must come back with both its value
        /// and its list of choices.
        /// </summary>
        [Fact]
        public void APlainPowerUpChoiceListReadsBack()
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2de);
            project.SafetyOutputs[0].Properties.Add(new ChoiceList<PowerUpType>(PropertyType.PowerUpMode,
                new[] { PowerUpType.POWER_UP_NORMAL, PowerUpType.POWER_UP_MANUAL }, PowerUpType.POWER_UP_MANUAL));

            var stream = new MemoryStream();
            new XmlProject(project).CopyToStream(stream);
            stream.Position = 0;
            ChoiceList<PowerUpType> read = new XmlProject(stream).ToProject().SafetyOutputs[0].Properties.PowerUpMode;

            Assert.Equal(PowerUpType.POWER_UP_MANUAL, read.Value);
            Assert.Equal(new[] { PowerUpType.POWER_UP_NORMAL, PowerUpType.POWER_UP_MANUAL }, read.Choices);
        }

        [Fact]
        public void UnreadableXmlEndsInXmlProjectParsingException()
        {
            // The constructor accepts the stream, and the error only surfaces from ToProject. This
            // holds both for an unclosed document and for a well-formed one with no modules.
            var notXml = new XmlProject(new MemoryStream(Encoding.UTF8.GetBytes("<Project><Modules>")));
            Assert.Throws<XmlProject.XmlProjectParsingException>(() => notXml.ToProject());

            var noController = new XmlProject(new MemoryStream(Encoding.UTF8.GetBytes("<Project MasterId=\"2\"><Modules/></Project>")));
            Assert.Throws<XmlProject.XmlProjectParsingException>(() => noController.ToProject());
        }
    }
}
