/*
 * Tests the .xcc path through BinaryProject. Xsc2Xcc writes a project as .xsc, builds a
 * BinaryProject from it, lets a test change it, writes the .xcc and requires the binary rule check
 * to pass; TryReadFromFile then reads it back. Other tests build BinaryProject from byte arrays to
 * check CRC handling, the confirmed flag, the constructor's notes check, the factory default files
 * and how parse errors pack their codes. Each test gets its own temporary folder, which Dispose
 * deletes with its files.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CALVAVO.Device;
using CALVAVO.Model;
using CALVAVO.Model.Services;
using CALVAVO.Networking;
using CALVAVO.Tests.Model;
using CALVAVO.XM;
using Xunit;

namespace CALVAVO.Tests.Services
{
    /// <summary>
    /// The .xcc jobs through BinaryProject, run in one class with the RootVM tests that open .xcc
    /// files (FileJobsTests).
    /// </summary>
    [Collection("RootVM")]
    public class BinaryProjectTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test and each instance takes a new GUID, so tests never
        /// share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "calvavo-" + Guid.NewGuid().ToString("N"));

        public BinaryProjectTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static Project SampleProject()
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2de);
            project.ProjectName = "Press line";
            var input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
            ProjectFactory.Connect(project, input, project.SafetyOutputs[0]);
            ProjectFactory.Connect(project, input, project.SafetyOutputs[1]);
            return project;
        }

        private string WriteXsc(Project project)
        {
            // The file name is fixed inside the folder, so a second call in the same test
            // overwrites the earlier file.
            string path = Path.Combine(_folder, "in.xsc");
            using (FileStream stream = File.Create(path))
            {
                new XmlProject(project).CopyToStream(stream);
            }
            return path;
        }

        /// <summary>App's -xsc2xcc steps, with WriteToStream in place of WriteToFile (which shows a message box).</summary>
        private string Xsc2Xcc(string xsc, Action<BinaryProject> beforeWrite = null)
        {
            string xcc = Path.Combine(_folder, "out.xcc");
            XmlProject xmlProject = new XmlProject(new FileInfo(xsc));
            BinaryProject binaryProject = BinaryProject.CreateFromXml(xmlProject);
            // beforeWrite runs between CreateFromXml and WriteToStream, so whatever it changes is
            // in the written file.
            if (beforeWrite != null)
            {
                beforeWrite(binaryProject);
            }
            using (FileStream stream = File.Create(xcc))
            {
                binaryProject.WriteToStream(stream);
            }
            // The rule check runs after writing and must return SC_RULEOK, so a bad project fails
            // here rather than at read-back.
            Assert.Equal((uint)ScConfigH.RULE_RETCODES_t.SC_RULEOK, binaryProject.RunBinaryRuleCheck());
            return xcc;
        }

        [Fact]
        public void Xsc2XccWritesAnXccThatReadsBackTheSame()
        {
            BinaryProject written = null;
            // written keeps the BinaryProject that was saved, so its CRCs and Ethernet properties
            // can be compared with the one read.
            string xcc = Xsc2Xcc(WriteXsc(SampleProject()), binary =>
            {
                written = binary;
                binary.EthernetProperties.EthernetSettings.IPAddress = new IPv4Address(10, 0, 0, 7);
                binary.EthernetProperties.EthernetSettings.LinkOption = LinkOptionType.HALF_DUPLEX_100_MBPS;
                binary.EthernetProperties.ModbusSettings.SwapCharacterBytes = true;
                binary.controllerName = "Cell4";
                binary.User1.Password.Value = "4711";
                binary.User1.RequirePasswordToViewConfiguration = true;
                // A FlexBlock1 is filled from a one-byte buffer and parsed before it is attached.
                // The project read back later reports its network password settings as secured.
                var block = new FlexBlock1();
                block.SetBlock1Buffer(new byte[] { 1 }, 1);
                block.ParseBuffer();
                binary.flexBlock1 = block;
                binary.User3.AllowChangeNetworkSettings = false;
            });

            BinaryProject read;
            Assert.True(BinaryProject.TryReadFromFile(new FileInfo(xcc), out read));
            // Matching CRCs and a passing ValidateCRC show that both the configuration and the
            // notes reached the file intact.
            Assert.Equal(written.ConfigurationCRC, read.ConfigurationCRC);
            Assert.Equal(written.NotesCRC, read.NotesCRC);
            Assert.True(read.ValidateCRC());
            // A file written here reads back as not confirmed but with HasPassword set.
            Assert.False(read.IsConfirmed);
            Assert.True(read.HasPassword);
            Assert.True(written.EthernetProperties.DoesValueMatch(read.EthernetProperties));
            Assert.Equal("Cell4", read.controllerName);
            Assert.Equal("4711", read.User1.Password.Value);
            Assert.True(read.User1.RequirePasswordToViewConfiguration);
            // User2's pin was never set in beforeWrite, yet it reads back as 1902. User3 keeps
            // AllowChangeConfiguration while AllowChangeNetworkSettings stays off.
            Assert.Equal("1902", read.User2.Password.Value);
            Assert.False(read.User3.AllowChangeNetworkSettings);
            Assert.True(read.User3.AllowChangeConfiguration);

            // Another project made meanwhile leaves the one read as it was.
            BinaryProject.CreateFromXml(new XmlProject(SampleProject()));
            Assert.True(read.flexBlock1.IsNetworkPasswordSettingsSecured());
        }

        [Fact]
        public void Xcc2XscGivesBackTheProject()
        {
            Project project = SampleProject();
            string xcc = Xsc2Xcc(WriteXsc(project));

            // App's -xcc2xsc steps.
            string xsc = Path.Combine(_folder, "back.xsc");
            // The target is prefilled with 100000 bytes, and OpenWrite does not truncate.
            // SetLength(0) is what keeps those old bytes from trailing the new XML.
            File.WriteAllText(xsc, new string('x', 100000));
            BinaryProject binaryProject;
            BinaryProject.TryReadFromFile(new FileInfo(xcc), out binaryProject);
            XmlProject xmlProject = binaryProject.ToXml();
            using (FileStream stream = new FileInfo(xsc).OpenWrite())
            {
                stream.SetLength(0L);
                xmlProject.CopyToStream(stream);
            }

            Project read = new XmlProject(new FileInfo(xsc)).ToProject();
            Assert.Equal(project.ProjectName, read.ProjectName);
            Assert.Equal(project.Modules.Select(m => m.ModuleType), read.Modules.Select(m => m.ModuleType));
            Assert.Equal(project.Elements.Select(e => e.FullName), read.Elements.Select(e => e.FullName));
            // Zip pairs elements by position, and every pair's properties must match.
            Assert.True(project.Elements.Zip(read.Elements, (a, b) => a.Properties.DoesValueMatch(b.Properties)).All(m => m));
            // Both connections from ES1 survive, and the round-tripped project has no build
            // errors.
            Assert.Equal(2, read.FunctionalConnections.Count);
            Assert.Empty(read.BuildErrors);
        }

        [Fact]
        public void EveryPinReadsBackFromAnXcc()
        {
            // The pins include leading zeros, and Assert.Equal on strings requires them back as
            // the same four characters, so "0001" must not come back as "1".
            foreach (string pin in new[] { "0000", "0001", "1234", "5678", "8191", "9999" })
            {
                string xcc = Xsc2Xcc(WriteXsc(SampleProject()), binary =>
                {
                    binary.User1.Password.Value = pin;
                    binary.User2.Password.Value = pin;
                });
                BinaryProject read;
                Assert.True(BinaryProject.TryReadFromFile(new FileInfo(xcc), out read));
                Assert.Equal(pin, read.User1.Password.Value);
                Assert.Equal(pin, read.User2.Password.Value);
            }
        }

        [Fact]
        public void DamagedFilesAreRefused()
        {
            string xcc = Xsc2Xcc(WriteXsc(SampleProject()));
            byte[] file = File.ReadAllBytes(xcc);

            // A byte of the configuration (which starts after the 48-byte file header) flipped.
            byte[] flipped = (byte[])file.Clone();
            // Bit 0x40 of configuration byte 100 is flipped. The file still loads, but ValidateCRC
            // fails.
            flipped[48 + 100] ^= 0x40;
            File.WriteAllBytes(xcc, flipped);
            BinaryProject read;
            Assert.True(BinaryProject.TryReadFromFile(new FileInfo(xcc), out read));
            Assert.False(read.ValidateCRC());
            // BinaryRuleCheckException turns the rule-check code into RegionID 3 and a message
            // containing RC.3..
            var ruleCheck = new BinaryProject.BinaryRuleCheckException(read.RunBinaryRuleCheck());
            Assert.Equal(3, ruleCheck.RegionID);
            Assert.Contains("RC.3.", ruleCheck.Message);

            // A file cut to its first 60 bytes, or one with its first byte changed, is refused by
            // TryReadFromFile returning false.
            File.WriteAllBytes(xcc, file.Take(60).ToArray());
            Assert.False(BinaryProject.TryReadFromFile(new FileInfo(xcc), out read));

            byte[] foreign = (byte[])file.Clone();
            foreign[0] ^= 1;
            File.WriteAllBytes(xcc, foreign);
            Assert.False(BinaryProject.TryReadFromFile(new FileInfo(xcc), out read));
        }

        [Fact]
        public void NotesTheConverterDidNotMakeAreRefused()
        {
            BinaryProject binary = BinaryProject.CreateFromXml(new XmlProject(SampleProject()));
            byte[] configuration = binary.ConfigurationToByteArray();
            byte[] notes = binary.NotesToByteArray();
            notes[0] ^= 1;
            // The notes are changed after NotesCRC was taken, and the constructor refuses them
            // with ArgumentException.
            Assert.Throws<ArgumentException>(() => new BinaryProject(configuration, (uint)configuration.Length, binary.ConfigurationCRC, notes, (uint)notes.Length, binary.NotesCRC));
        }

        [Fact]
        public void ConfirmedStatusIsReadFromTheConfigurationHeader()
        {
            BinaryProject binary = BinaryProject.CreateFromXml(new XmlProject(SampleProject()));
            Assert.False(binary.IsConfirmed);

            byte[] configuration = binary.ConfigurationToByteArray();
            // These two 16-bit words, written in the machine's byte order at the start of the
            // configuration, make IsConfirmed true. The constructor accepts the changed bytes even
            // with the original ConfigurationCRC.
            BitConverter.GetBytes((ushort)0xB59E).CopyTo(configuration, 0);
            BitConverter.GetBytes((ushort)0x4A61).CopyTo(configuration, 2);
            byte[] notes = binary.NotesToByteArray();
            var confirmed = new BinaryProject(configuration, (uint)configuration.Length, binary.ConfigurationCRC, notes, (uint)notes.Length, binary.NotesCRC);
            Assert.True(confirmed.IsConfirmed);
        }

        /// <summary>
        /// Each factory default file is found by name, passes its CRC and yields a project with
        /// master id 2 or 4, one per controller family.
        /// </summary>
        [Theory]
        [InlineData("xs26isdfactorydefault.xcc", 2)]
        [InlineData("sc10factorydefault.xcc", 4)]
        public void FactoryDefaultsAreFoundForBothFamilies(string name, int masterId)
        {
            BinaryProject binary;
            Assert.True(BinaryProject.ReadFactoryDefault(out binary, name));
            Assert.True(binary.ValidateCRC());
            Assert.Equal(masterId, binary.ToXml().ToProject().MasterId);
        }

        [Fact]
        public void XmlTheConverterCannotTakeEndsInAPackedParseCode()
        {
            // Mismatched tags make CreateFromXml throw ParseProjectException, which names region 2
            // and instance 1.
            var notXml = new XmlProject(new MemoryStream(Encoding.UTF8.GetBytes("<a><b></a>")));
            var error = Assert.Throws<BinaryProject.ParseProjectException>(() => BinaryProject.CreateFromXml(notXml));
            Assert.Equal(2, error.RegionID);
            Assert.Equal(1, error.InstanceID);
            Assert.Equal("(ErrorCode: XB.2.1." + error.FieldID + "." + error.ErrorID + ")", error.Message);
            // ErrorCode packs one byte each, in this order from the top byte down: region,
            // instance, field and error. Region 2 and instance 1 put 0x0201 in the top two bytes,
            // and the message reads XB.2.1 followed by the field and the error.
            Assert.Equal(error.ErrorCode, ((uint)error.RegionID << 24) | ((uint)error.InstanceID << 16) | ((uint)error.FieldID << 8) | error.ErrorID);
        }
    }
}
