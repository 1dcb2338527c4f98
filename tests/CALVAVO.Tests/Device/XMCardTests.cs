/*
 * Drives XM card handling through DeviceManagerVM commands and through XMPDevice directly. The
 * card's bytes live in the file named by StandInFixture.CardFile: writing that file plugs a card
 * in, deleting it pulls the card, and its bytes are compared with what the program reads. The
 * constructor blanks the card and waits until the programmer reports it plugged in.
 * CardWithConfiguration writes a sample configuration for tests that need one, and Dialog<T> finds
 * the dialogs the commands push on the root's DialogStack.
 */
using System;
using System.IO;
using System.Linq;
using CALVAVO.GaldeNo;
using CALVAVO.Model;
using CALVAVO.Model.Services;
using CALVAVO.Tests.ViewModel;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Communication;
using CALVAVO.ViewModel.Dialogs;
using Xunit;

namespace CALVAVO.Tests.Device
{
    /// <summary>
    /// The XM card through DeviceManagerVM and XMPDevice against the stand-in's card programmer
    /// (a blank card at the start of each test).
    /// </summary>
    [Collection("RootVM")]
    public class XMCardTests : IClassFixture<StandInFixture>, IDisposable
    {
        private readonly StandInFixture _standIn;
        private readonly RootVM _root;
        private readonly DeviceManagerVM _manager;
        /// <summary>
        /// Scripted dialog answers. SaveAnswer decides the save question, and SaveFileQuestions
        /// counts how often it was asked.
        /// </summary>
        private readonly TestDialogs _dialogs = DeviceTests.NewDialogs();

        public XMCardTests(StandInFixture standIn)
        {
            _standIn = standIn;
            File.WriteAllBytes(standIn.CardFile, new byte[0]);
            _root = new RootVM(new TestSettings(), _dialogs);
            _manager = _root.DeviceVM;
            // xUnit makes a new instance for every test but one fixture per class. The programmer
            // and its card state only appear after the RootVM is built, so every test waits here
            // before using card commands.
            DeviceTests.WaitFor(() => _manager.XMProgrammer != null && _manager.XMProgrammer.CardPluggedIn);
        }

        public void Dispose()
        {
            // Each test's RootVM is disposed with it, while the shared fixture serves the next
            // test.
            _root.Dispose();
        }

        [Fact]
        public void WriteThenReadGivesBackTheConfiguration()
        {
            Project project = DeviceTests.SampleProject();
            project.EthernetProperties.EthernetSettings.ControllerName = "Press 9";
            // The model is set from a binary copy of the project together with its Ethernet
            // properties, including the changed ControllerName.
            _root.ModelSetFromBinary(BinaryProject.CreateFromProject(project), project.EthernetProperties, false);

            // A configuration without passwords asks for them first.
            _manager.XMWriteCommand.Execute(null);
            var passwords = Dialog<PasswordManagerVM>();
            passwords.User2Pin = "2468";
            passwords.RequirePasswordToViewConfiguration = true;
            passwords.SaveCommand.Execute(null);
            var progress = Dialog<CommProgressVM>();
            // The write is taken as finished once the progress dialog lists two commands.
            DeviceTests.WaitFor(() => progress.Commands.Count == 2);

            // A new project replaces the model, so the values checked next can only have come from
            // the card.
            _root.OnNewProject(false);
            _manager.XMReadCommand.Execute(null);
            // The model is set before ModelConfirmed.
            DeviceTests.WaitFor(() => _root.ModelConfirmed != null);
            Assert.Equal("Device test", _root.Model.ProjectName);
            Assert.Equal(project.Elements.Select(e => e.FullName), _root.Model.Elements.Select(e => e.FullName));
            Assert.Equal("Press 9", _root.Model.EthernetProperties.EthernetSettings.ControllerName);
            // The pin and the view setting entered in the password dialog come back on User2 and
            // User1 of the confirmed model.
            Assert.Equal("2468", _root.ModelConfirmed.User2.Password.Value);
            Assert.True(_root.ModelConfirmed.User1.RequirePasswordToViewConfiguration);
        }

        /// <summary>
        /// A lock blocks writes both through the command and through XMPDevice, and
        /// SetLockedState(false) lifts it.
        /// </summary>
        [Fact]
        public void LockRefusesAWriteUntilUnlock()
        {
            XMProgrammer programmer = CardWithConfiguration();
            _manager.XMLockCommand.Execute(null);
            Dialog<XMPLockConfirmVM>().ContinueCommand.Execute(null);
            DeviceTests.WaitFor(() => programmer.IsLocked);

            Assert.False(_manager.XMWriteCommand.CanExecute(null));
            // Unlocking needs the session setting, which is off.
            Assert.False(_manager.XMUnLockCommand.CanExecute(null));
            // Calling XMPDevice.Write directly skips the command's CanExecute. The locked card
            // answers AccessDenied and keeps its configuration.
            Assert.Equal(ResultCode.AccessDenied, DeviceTests.Run(_manager.XMPDevice.Write(programmer, _root)).CompletionInfo.ResultCode);
            Assert.True(programmer.HasConfig);

            Assert.True(DeviceTests.Run(_manager.XMPDevice.SetLockedState(programmer, false)).Success);
            Assert.True(_manager.XMWriteCommand.CanExecute(null));
            Assert.True(DeviceTests.Run(_manager.XMPDevice.Write(programmer, _root)).Success);
        }

        /// <summary>
        /// Dumps the raw card, overwrites it with zeros of the same length, then writes the dump
        /// back. A second dump must match the first byte for byte.
        /// </summary>
        [Fact]
        public void DumpAndWriteImageRoundTripTheCardsBytes()
        {
            XMProgrammer programmer = CardWithConfiguration();
            var dump = _manager.XMPDevice.ReadAllData(programmer);
            DeviceTests.Run(dump);
            // The dump equals the card file's bytes exactly.
            Assert.Equal(File.ReadAllBytes(_standIn.CardFile), dump.BatchResult);

            // A zero-filled image of equal length leaves the card with no configuration.
            DeviceTests.Run(_manager.XMPDevice.WriteAllData(programmer, new byte[dump.BatchResult.Length]));
            Assert.False(programmer.HasConfig);
            DeviceTests.Run(_manager.XMPDevice.WriteAllData(programmer, dump.BatchResult));
            Assert.True(_manager.XMReadCommand.CanExecute(null));
            var again = _manager.XMPDevice.ReadAllData(programmer);
            DeviceTests.Run(again);
            Assert.Equal(dump.BatchResult, again.BatchResult);
        }

        /// <summary>Save, then the file chooser cancelled: the card is not read and the changes stay.</summary>
        [Fact]
        public void SaveThenCancelledChooserKeepsTheProject()
        {
            CardWithConfiguration();
            _root.OnNewProject(false);
            _root.Model.ProjectName = "Unsaved";

            // With SAVE chosen, the read depends on saving first. The asserts show the question
            // was asked once, no CommProgressVM was pushed and the unsaved model is untouched.
            _dialogs.SaveAnswer = SaveCancelResult.SAVE;
            _manager.XMReadCommand.Execute(null);
            Assert.Equal(1, _dialogs.SaveFileQuestions);
            Assert.Empty(_root.DialogStack.OfType<CommProgressVM>());
            Assert.Equal("Unsaved", _root.Model.ProjectName);
            Assert.False(_root.ModelIsSaved);
        }

        /// <summary>A pulled card disables the card commands; one plugged back damaged cannot be read.</summary>
        [Fact]
        public void PulledOrDamagedCard()
        {
            XMProgrammer programmer = CardWithConfiguration();
            byte[] card = File.ReadAllBytes(_standIn.CardFile);
            // Deleting the card file pulls the card, and every card command is disabled once the
            // programmer notices.
            File.Delete(_standIn.CardFile);
            DeviceTests.WaitFor(() => !_manager.XMAnyCommand.CanExecute(null));

            // Inverting every bit of byte 200 keeps the length but breaks the CRC. The programmer
            // reports this through IsNotValidCrc and refuses to read.
            card[200] ^= 0xFF;
            File.WriteAllBytes(_standIn.CardFile, card);
            DeviceTests.WaitFor(() => programmer.CardPluggedIn);
            Assert.True(programmer.IsNotValidCrc);
            Assert.False(_manager.XMReadCommand.CanExecute(null));
        }

        /// <summary>
        /// Writes the sample project to the blank card through XMPDevice.Write and returns the
        /// programmer for state checks. HasPassword is set on the BinaryProject after it is handed
        /// to the root and before the write.
        /// </summary>
        private XMProgrammer CardWithConfiguration()
        {
            BinaryProject binaryProject = BinaryProject.CreateFromProject(DeviceTests.SampleProject());
            _root.ModelSetFromBinary(binaryProject, null, false);
            binaryProject.HasPassword = true;
            XMProgrammer programmer = _manager.XMProgrammer;
            Assert.True(DeviceTests.Run(_manager.XMPDevice.Write(programmer, _root)).Success);
            return programmer;
        }

        /// <summary>
        /// Polls until a dialog of type T is on the root's DialogStack and returns the most
        /// recently pushed one. The assignment inside the lambda carries it out of the wait.
        /// </summary>
        private T Dialog<T>() where T : DialogBase
        {
            T dialog = null;
            DeviceTests.WaitFor(() => (dialog = _root.DialogStack.OfType<T>().LastOrDefault()) != null);
            return dialog;
        }
    }
}
