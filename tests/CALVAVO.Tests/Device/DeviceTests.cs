using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Services;
using CALVAVO.Networking;
using CALVAVO.Tests.Model;
using CALVAVO.Tests.ViewModel;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Communication;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Text;
using GalaSoft.MvvmLight.Messaging;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace CALVAVO.Tests.Device
{
    /// <summary>
    /// Starts the controller stand-in (stubs/CALVAVO.ControllerStandIn) once with mono on loopback,
    /// on free TCP and TLS ports, its serial pseudo-terminal linked at a /dev/ttyACM name where the
    /// USB listener looks (needs root, as CI has); kills it at the end. Test runs on one machine
    /// take turns (a lock file), since every run's listener would find every run's link. It also
    /// plays the XM card programmer at a /dev/ttyXM name, its card the file CardFile (blank).
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        /// <summary>
        /// These names are the same on every run, so the constructor removes any old link before it
        /// makes its own.
        /// </summary>
        public const string UsbPort = "/dev/ttyACM87";
        public const string XMPort = "/dev/ttyXM87";

        private readonly Process _process;
        /// <summary>
        /// Descriptor of the lock file. It holds the exclusive flock for the fixture's whole life
        /// and is closed last in Dispose.
        /// </summary>
        private readonly int _lock;
        /// <summary>
        /// A folder unique to this fixture holds the pseudo-terminal path and the card file;
        /// Dispose deletes it with everything in it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "calvavo-standin-" + Guid.NewGuid().ToString("N"));

        public StandInFixture()
        {
            // flock blocks here until any other test run on the machine closes its descriptor.
            _lock = open(Path.Combine(Path.GetTempPath(), "calvavo-device-tests.lock"), 0x42 /* O_RDWR | O_CREAT */, 0x1B6);
            flock(_lock, 2 /* LOCK_EX */);
            Directory.CreateDirectory(_folder);
            string serial = Path.Combine(_folder, "tty");
            CardFile = Path.Combine(_folder, "card.bin");
            File.WriteAllBytes(CardFile, new byte[0]);
            string exe = FindStandIn(AppDomain.CurrentDomain.BaseDirectory);
            _process = new Process
            {
                StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" --tcp-port 0 --tls-port 0 --serial \"" + serial + "\" --xm \"" + CardFile + "\" --xm-serial \"" + serial + "xm\"")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            var ready = new ManualResetEventSlim();
            _process.OutputDataReceived += (s, e) =>
            {
                // A line ending in ":41234" after "TCP listening on" sets TcpPort to 41234. e.Data
                // is null when the stream closes, so the fallback keeps Match and EndsWith from
                // getting null.
                Match port = Regex.Match(e.Data ?? string.Empty, @"(TCP|TLS) listening on .*:(\d+)$");
                if (port.Success)
                {
                    if (port.Groups[1].Value == "TCP") TcpPort = int.Parse(port.Groups[2].Value);
                    else TlsPort = int.Parse(port.Groups[2].Value);
                }
                if ((e.Data ?? string.Empty).EndsWith("controller: ready", StringComparison.Ordinal)) ready.Set();
            };
            // Error output is read and dropped, so the redirected stderr pipe is drained.
            _process.ErrorDataReceived += (s, e) => { };
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // If the ready line does not come within sixty seconds, the fixture fails and so does
            // every test in the class.
            Assert.True(ready.Wait(TimeSpan.FromSeconds(60)), "the stand-in did not start");

            // Any existing link is removed first, because symlink fails with a nonzero result when
            // the name already exists.
            unlink(UsbPort);
            Assert.Equal(0, symlink(serial, UsbPort));
            unlink(XMPort);
            Assert.Equal(0, symlink(serial + "xm", XMPort));
        }

        public string CardFile { get; private set; }

        public int TcpPort { get; private set; }

        public int TlsPort { get; private set; }

        /// <summary>A line on the stand-in's console, e.g. "terminal 1 on".</summary>
        public void Console(string line)
        {
            // Flush sends the line at once instead of leaving it in the writer's buffer.
            _process.StandardInput.WriteLine(line);
            _process.StandardInput.Flush();
        }

        public void Dispose()
        {
            // The links are removed before the process is killed, so the names never point at a
            // terminal that is gone.
            unlink(UsbPort);
            unlink(XMPort);
            try
            {
                // Kill throws InvalidOperationException if the process has already exited; that
                // case is ignored and cleanup goes on.
                _process.Kill();
                _process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
            Directory.Delete(_folder, true);
            close(_lock);
        }

        private static string FindStandIn(string directory)
        {
            for (var dir = new DirectoryInfo(directory); dir != null; dir = dir.Parent)
            {
                string exe = Path.Combine(dir.FullName, "stubs", "CALVAVO.ControllerStandIn", "bin", "Debug", "net48", "CALVAVO.ControllerStandIn.exe");
                if (File.Exists(exe)) return exe;
            }
            throw new FileNotFoundException("CALVAVO.ControllerStandIn.exe is not built");
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkPath);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlink(string path);

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags, int mode);

        [DllImport("libc")]
        private static extern int flock(int fd, int operation);

        [DllImport("libc")]
        private static extern int close(int fd);
    }

    /// <summary>
    /// Working with the controller against the stand-in: the device manager (USB), the send,
    /// password, network and factory jobs through the program's view models, answering each
    /// dialog as a user would; the network links through XS26Device.
    /// </summary>
    [Collection("RootVM")]
    public partial class DeviceTests : IClassFixture<StandInFixture>, IDisposable
    {
        /// <summary>
        /// The longest WaitFor polls before it fails the test.
        /// </summary>
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);

        private readonly StandInFixture _standIn;
        private readonly RootVM _root;
        /// <summary>
        /// Created as a field initializer so it exists before the constructor hands it to RootVM.
        /// </summary>
        private readonly TestDialogs _dialogs = NewDialogs();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "calvavo-" + Guid.NewGuid().ToString("N"));

        public DeviceTests(StandInFixture standIn)
        {
            _standIn = standIn;
            // Each test gets a new RootVM with the scripted dialogs. Its device manager is the one
            // UsbManager waits on.
            _root = new RootVM(new TestSettings(), _dialogs);
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            _root.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void UsbControllerIsFoundAndShowsItsInformation()
        {
            DeviceManagerVM manager = UsbManager();

            // A controller found on the USB link name should use the serial port client.
            Assert.Equal(ClientType.SerialPort, manager.Device.GaldeNoClient.Type);
            manager.DeviceInfoCommand.Execute(null);
            var info = WaitForDialog<KVPGridDialogVM>();
            // Row finds the value by its English key text, so the check does not depend on row
            // order.
            Assert.Equal("CALVAVO-2de", Row(info, "Model Number"));
        }

        [Fact]
        public void TcpLoginThenDeviceInformation()
        {
            // Network tests build their own XS26Device on the fixture's TCP port and close it in
            // finally, so a failed assert does not leave the connection open.
            XS26Device device = XS26Device.Create(new TCPClientInstance(IPAddress.Loopback, _standIn.TcpPort, TCPStreamType.UnSecured), new Messenger(), null);
            try
            {
                // Reading passwords is refused before login and works after logging in with the
                // hashed PIN, which shows the session's rights changed.
                Assert.Equal(ResultCode.AccessDenied, device.PasswordsRead().ResultCode);
                var login = device.NetworkLogin(NetworkLoginMode.LOGIN, NetworkLoginService.ComputeHash("1901"));
                Assert.True(login.Success);
                Assert.Equal(AUTH_USER.USER, login.ReturnValue.AuthUser);
                var info = device.ReadDeviceInformation();
                Assert.True(info.Success);
                Assert.Equal(ModuleType.SC26_2de, info.ReturnValue.BaseModuleInformation.ModuleDescriptor.ModuleType);
                Assert.True(device.PasswordsRead().Success);
            }
            finally
            {
                device.Close();
            }
        }

        [Fact]
        public void WrongNetworkPasswordIsRefused()
        {
            XS26Device device = XS26Device.Create(new TCPClientInstance(IPAddress.Loopback, _standIn.TcpPort, TCPStreamType.UnSecured), Messenger.Default, null);
            try
            {
                bool accepted = false;
                // The prompt goes onto the dialog stack and is answered as a user would. The
                // callback sets accepted only when the PIN is taken.
                UserPasswordVM.PromptForNetworkPassword(PasswordDemandType.CHANGE_CONFIG, (pin, auth) => accepted = true, device, Messenger.Default);
                var prompt = WaitForDialog<UserPasswordVM>();
                prompt.Password = "4711";
                prompt.OkCommand.Execute(null);

                Assert.False(accepted);
                Assert.Equal(TextKey.LABEL_WRONG_PASSWORD, ((KeyTextVM)prompt.ErrorText).TextKey);
                // A refused PIN leaves the prompt open with its error text instead of closing it.
                Assert.Contains(prompt, _root.DialogStack);
                Assert.Equal(ResultCode.AccessDenied, device.PasswordsRead().ResultCode);
            }
            finally
            {
                device.Close();
            }
        }

        [Fact]
        public void TlsUnsecuredConnectsAndSecuredRefusesTheSelfSignedCertificate()
        {
            XS26Device unsecured = XS26Device.Create(new TCPClientInstance(IPAddress.Loopback, _standIn.TlsPort, TCPStreamType.TLS_unSecured), new Messenger(), null);
            Assert.NotNull(unsecured);
            Assert.NotNull(unsecured.ModelInfo);
            unsecured.Close();

            Assert.Null(XS26Device.Create(new TCPClientInstance(IPAddress.Loopback, _standIn.TlsPort, TCPStreamType.TLS_Secured), new Messenger(), null));
        }

        [Fact]
        public void SendConfirmSaveAndReadBack()
        {
            DeviceManagerVM manager = UsbManager();
            Project project = SampleProject();
            var xcc = new FileInfo(Path.Combine(_folder, "sent.xcc"));

            // The send job raises its dialogs one after another: password prompt, confirmation,
            // then progress. The test answers each in turn.
            new SendConfigurationVM(project, manager.Device).OnSendConfiguration(false, null, null);
            // User 2's PIN: user 1's would first ask for a new PIN.
            EnterPassword("1902");
            var confirm = WaitForDialog<ConfirmVM>();
            // Confirm stays disabled until both the scrolled-to-bottom flag and the agreed flag
            // are set.
            Assert.False(confirm.ConfirmCommand.CanExecute(null));
            confirm.HasScrolledToBottom = true;
            confirm.IsAgreed = true;
            confirm.ConfirmCommand.Execute(null);
            var progress = WaitForDialog<CommProgressVM>();
            // The job counts as done when the progress dialog has two commands and the root holds
            // a confirmed model.
            WaitFor(() => progress.Commands.Count == 2 && _root.ModelConfirmed != null);
            Assert.Equal(TextKey.MainSaveConfirmedConfig, ((KeyTextVM)((CALVAVO.ViewModel.Command.StandardCommand)progress.Commands[0]).Label).TextKey);
            // The save button writes ModelConfirmed with BinaryProject.WriteToFile, which shows a
            // WinForms message box; the file is written here as it does, without the message.
            using (FileStream stream = File.Create(xcc.FullName))
            {
                _root.ModelConfirmed.WriteToStream(stream);
            }

            // The saved file must read back as confirmed and carry the CRC the controller reports
            // for its confirmed configuration.
            Assert.True(BinaryProject.TryReadFromFile(xcc, out BinaryProject saved));
            Assert.True(saved.IsConfirmed);
            var crc = manager.Device.ReadConfigInfo().ReturnValue;
            Assert.True(crc.Confirmed);
            Assert.Equal(crc.CRC, saved.ConfigurationCRC);

            var read = manager.Device.ReadConfig();
            Run(read);
            // The batch result goes to XML and then to a Project. The name and the elements' full
            // names, in order, must match what was sent.
            Project readProject = read.BatchResult.ToXml().ToProject();
            Assert.Equal("Device test", readProject.ProjectName);
            Assert.Equal(project.Elements.Select(e => e.FullName), readProject.Elements.Select(e => e.FullName));
            Assert.Equal("Device test", _root.Model.ProjectName);
        }

        [Fact]
        public void AChangedPinIsNotAskedToChangeAgain()
        {
            DeviceManagerVM manager = UsbManager();
            // User 1's PIN moves away from the one the other tests use. Per the send test's note,
            // this is what should stop the send asking for a new PIN. The old PIN "1901"
            // authorises the write.
            var passwords = PasswordsWithUser2("1902");
            passwords.User1.Password.Value = "2468";
            Assert.True(manager.Device.PasswordsWrite(passwords, "1901").Success);
            try
            {
                new SendConfigurationVM(SampleProject(), manager.Device).OnSendConfiguration(false, null, null);
                EnterPassword("2468");
                var confirm = WaitForDialog<ConfirmVM>();
                confirm.HasScrolledToBottom = true;
                confirm.IsAgreed = true;
                confirm.ConfirmCommand.Execute(null);
                var progress = WaitForDialog<CommProgressVM>();
                WaitFor(() => _root.ModelConfirmed != null);

                // The save button comes only when no new PIN is asked for.
                Assert.Equal(2, progress.Commands.Count);
                Assert.False(manager.NeedSetPassword);
            }
            finally
            {
                // Puts back the PINs the other tests expect, even after a failed assert,
                // authorised by the PIN this test set.
                manager.Device.PasswordsWrite(PasswordsWithUser2("1902"), "2468");
            }
        }

        [Fact]
        public void SendNetworkSettingsThenImportThem()
        {
            DeviceManagerVM manager = UsbManager();
            // These settings are edited on the root model, and SendNetwork writes that model to
            // the controller.
            var settings = _root.Model.EthernetProperties.EthernetSettings;
            settings.EthernetEnabled = true;
            settings.IPAddress = new IPv4Address(192, 168, 0, 77);
            settings.ControllerName = "Press 7";

            // DeviceManagerVM.OnSendNetwork's checks use WPF's MessageBox: the job it starts is run here.
            Assert.True(Run(manager.Device.SendNetwork(_root.Model, "1901")).Success);

            // Starting a new project clears the model, so the values checked below can only come
            // from the import.
            _root.OnNewProject(false);
            manager.OnImportNetwork();
            var imported = _root.Model.EthernetProperties.EthernetSettings;
            Assert.Equal("192.168.0.77", imported.IPAddress.Text);
            Assert.Equal("Press 7", imported.ControllerName);
            Assert.True(imported.EthernetEnabled);
            Assert.Equal(4, _root.Model.FeatureID);
        }

        [Fact]
        public void PasswordManagerChangesAPin()
        {
            DeviceManagerVM manager = UsbManager();

            // DeviceManagerVM.OnPassword's checks use WPF's MessageBox: its password manager is made here.
            var passwords = new PasswordManagerVM(manager.Device, "1901", false);
            // The manager loads the current PINs; user 3 holds the value PasswordsWithUser2
            // restores.
            Assert.Equal("1903", passwords.User3Pin);
            passwords.User3Pin = "1902";
            passwords.SaveCommand.Execute(null);
            // Reusing user 2's PIN is refused with the duplicate error; the second save, with a
            // PIN no one else has, goes through.
            Assert.Equal(TextKey.PASSWORD_DUPLICATED_DETECTED, ((KeyTextVM)passwords.ErrorText).TextKey);
            passwords.User3Pin = "3579";
            passwords.SaveCommand.Execute(null);

            Assert.True(passwords.Continue);
            Assert.Equal("3579", manager.Device.PasswordsRead().ReturnValue.User3.Password.Value);
        }

        [Fact]
        public void FactoryResetBringsBackTheDefaultConfiguration()
        {
            DeviceManagerVM manager = UsbManager();
            // The factory default file gives the CRC that the controller's configuration should
            // match after the reset.
            BinaryProject.ReadFactoryDefault(out BinaryProject factory, "xs26isdfactorydefault.xcc");
            // User 2's PIN is changed first, so the reset can be seen to bring back "1902".
            manager.Device.PasswordsWrite(PasswordsWithUser2("2222"), "1901");
            var modelInfoBefore = manager.Device.ModelInfo;

            manager.FactoryDefaultCommand.Execute(null);
            WaitForDialog<ResetFactoryDefaultVM>().ContinueCommand.Execute(null);
            EnterPassword("1901");
            // The job's last step reads the model information anew.
            WaitFor(() => manager.Device.ModelInfo != modelInfoBefore);
            Assert.True(manager.Device.ModelInfo.IsfactoryDefaultConfig);

            Assert.Equal(factory.ConfigurationCRC, manager.Device.ReadConfigInfo().ReturnValue.CRC);
            Assert.Equal("1902", manager.Device.PasswordsRead().ReturnValue.User2.Password.Value);
        }

        /// <summary>Flex block 1 as RootVM puts it into a configuration before saving it.</summary>
        [Fact]
        public void FetchFlexBlock1()
        {
            DeviceManagerVM manager = UsbManager();
            // Byte 0 is 1 and byte i is 0x40 + i, for example byte 1 is 0x41. The cast wraps
            // values once 0x40 + i passes 255.
            byte[] block = Enumerable.Range(0, FlexBlock1.FLEX_BLOCK_1_SIZE).Select(i => (byte)(i == 0 ? 1 : 0x40 + i)).ToArray();
            Assert.True(manager.Device.FlexBlockWrite(block, "1901").Success);
            BinaryProject binaryProject = BinaryProject.CreateFromProject(SampleProject());

            // RootVM should fetch the block from the controller and put it into the binary
            // project, byte for byte.
            _root.UpdateBinaryProjectNetworkAndPasswordPayload(binaryProject);

            Assert.Equal(block, binaryProject.flexBlock1.Block1Buffer);
            Assert.True(binaryProject.flexBlock1.IsNetworkPasswordSettingsSecured());
        }

        [Fact]
        public void PackageDiagnosticsWritesItsFourParts()
        {
            DeviceManagerVM manager = UsbManager();
            // The scripted save dialog answers with this path, which is where the diagnostics job
            // writes its zip.
            _dialogs.SaveFile = new FileInfo(Path.Combine(_folder, "diagnostics.zip"));

            manager.PackageDiagnosticsCommand.Execute(null);
            ZipFile zip = null;
            // The zip is written in the background. OpenZip returns null while the file is missing
            // or unreadable, so the wait keeps retrying.
            WaitFor(() => (zip = OpenZip(_dialogs.SaveFile)) != null);
            using (zip)
            {
                // The zip must hold exactly these four entries, in this order.
                Assert.Equal(new[] { "ModuleInformation.txt", "FaultLog.txt", "ConfigLog.txt", "Config.xcc" }, zip.Cast<ZipEntry>().Select(e => e.Name));
                Assert.Contains("\"FirmwarePartNumber\": 1", new StreamReader(zip.GetInputStream(zip.GetEntry("ModuleInformation.txt"))).ReadToEnd());
                var xcc = new FileInfo(Path.Combine(_folder, "Config.xcc"));
                using (FileStream file = xcc.Create())
                {
                    // The configuration entry is copied out to a file because TryReadFromFile
                    // takes a FileInfo.
                    zip.GetInputStream(zip.GetEntry("Config.xcc")).CopyTo(file);
                }
                Assert.True(BinaryProject.TryReadFromFile(xcc, out _));
            }
        }

        /// <summary>A wrong PIN is a fault the stand-in logs; the fault log dialog shows it.</summary>
        [Fact]
        public void FaultLogShowsARefusedPin()
        {
            DeviceManagerVM manager = UsbManager();
            // A block of the right size with a wrong PIN; only the refusal matters here.
            Assert.False(manager.Device.FlexBlockWrite(new byte[FlexBlock1.FLEX_BLOCK_1_SIZE], "4711").Success);

            manager.FaultLogCommand.Execute(null);
            // The first record is expected to be the fault this refusal caused.
            var record = WaitForDialog<FaultLogVM>().Records.First();
            Assert.Equal(FaultLogRecord.GeneralErrorCodeType.SYSTEM, record.Record.GeneralErrorCode);
            Assert.Equal("System", record.ErrorType.Translate(Translations.EnglishCulture));
        }

        #region Helpers

        /// <summary>
        /// Returns null instead of throwing while the file cannot yet be opened as a zip, so
        /// WaitFor can poll with it.
        /// </summary>
        private static ZipFile OpenZip(FileInfo file)
        {
            try
            {
                return new ZipFile(file.FullName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static Project SampleProject()
        {
            // A 2de project whose one input, ES1 on the first module, is wired to both safety
            // outputs. The send and read-back checks compare against it.
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2de);
            project.ProjectName = "Device test";
            var input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
            ProjectFactory.Connect(project, input, project.SafetyOutputs[0]);
            ProjectFactory.Connect(project, input, project.SafetyOutputs[1]);
            return project;
        }

        /// <summary>The device manager, once it has taken the stand-in on its USB port as its device.</summary>
        private DeviceManagerVM UsbManager()
        {
            // The root's device manager finds the controller by itself; this only waits until it
            // has one.
            DeviceManagerVM manager = _root.DeviceVM;
            WaitFor(() => manager.Device != null);
            return manager;
        }

        private static ReadPasswordSettingsService PasswordsWithUser2(string pin)
        {
            // Users 1 and 3 get the PINs the other tests assume, and user 2 gets the given one.
            var passwords = new ReadPasswordSettingsService();
            passwords.User1.Password.Value = "1901";
            passwords.User2.Password.Value = pin;
            passwords.User3.Password.Value = "1903";
            return passwords;
        }

        private void EnterPassword(string pin)
        {
            var prompt = WaitForDialog<UserPasswordVM>();
            prompt.Password = pin;
            prompt.OkCommand.Execute(null);
        }

        private static string Row(KVPGridDialogVM info, string key)
        {
            return info.Items.Single(i => i.Key.Translate(Translations.EnglishCulture) == key).Value.Translate(Translations.EnglishCulture);
        }

        /// <summary>The dialog of the type on the dialog stack (the jobs put them there from their workers).</summary>
        private T WaitForDialog<T>() where T : DialogBase
        {
            T dialog = null;
            // LastOrDefault picks the newest dialog of the type, since older ones can still be on
            // the stack.
            WaitFor(() => (dialog = Snapshot().OfType<T>().LastOrDefault()) != null);
            return dialog;
        }

        private IEnumerable<DialogBase> Snapshot()
        {
            try
            {
                // Jobs change the stack from their own threads, so copying it can throw partway
                // through. An empty result just makes the wait try again.
                return _root.DialogStack.ToArray();
            }
            catch (Exception)
            {
                return new DialogBase[0];
            }
        }

        internal static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 50 ms and fails the test once Patience has passed without the condition
            // holding.
            while (!condition())
            {
                Assert.True(watch.Elapsed < Patience, "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits for the job's end and gives how it ended, as the progress dialog learns it (Ended).</summary>
        internal static CommProgressCompletedEventArgs Run(CommProgress progress)
        {
            CommProgressCompletedEventArgs completion = null;
            // The handler stores Ended's arguments, and the test thread polls for them.
            progress.Ended += (s, e) => completion = e;
            WaitFor(() => completion != null);
            return completion;
        }

        /// <summary>A user who does not save and goes on past the network password question.</summary>
        internal static TestDialogs NewDialogs()
        {
            return new TestDialogs { SaveAnswer = SaveCancelResult.DONT_SAVE, PasswordAnswer = ContinueFixCancelResult.CONTINUE };
        }

        #endregion
    }
}
