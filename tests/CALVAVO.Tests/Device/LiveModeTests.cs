/*
 * Runs live mode end to end and checks what reaches the view models. Each test sends a project
 * with SendConfirmed, starts live mode with ToggleLiveModeCommand and switches terminals through
 * _standIn.Console. Changes reach the view models asynchronously, so the tests poll them with
 * WaitFor. The second toggle ends live mode, and terminals switched on are switched back off at
 * the end.
 */
using System.Linq;
using System.Threading;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Tests.Model;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Communication;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Messages;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace CALVAVO.Tests.Device
{
    /// <summary>Live mode against the stand-in, its terminals switched at its console.</summary>
    public partial class DeviceTests
    {
        [Fact]
        public void TerminalSwitchedAtTheControllerReachesTheViewModelsUntilLiveModeEnds()
        {
            var manager = UsbManager();
            SendConfirmed(SampleProject());
            // The tab shown before live mode starts, compared after it ends to show the program
            // leaves the off-cause page and returns to it.
            int tab = _root.CurrentTabIndex;

            manager.ToggleLiveModeCommand.Execute(null);
            WaitFor(() => _root.CurrentTabIndex == (int)PageEnum.OffCausePage);
            var input = _root.Functional.Pages[0].FunctionalLocationsVisible.Single(e => e.Name == "ES1");
            var edit = input.EditCommand;
            // Editing is refused as soon as live mode is on, and it stays refused after the live
            // states arrive.
            Assert.False(edit.CanExecute(null));
            _standIn.Console("terminal 1 on");
            _standIn.Console("terminal 2 on");
            // Both conditions are polled together, so the wait ends only when ES1 and the first
            // safety output's off cause reflect the switched terminals.
            WaitFor(() => input.LiveOn == true && _root.OffCause.SafetyOutputs[0].Cause == OffCauseType.SAFETY_OUTPUT_ON);
            Assert.False(edit.CanExecute(null));

            // The second toggle ends live mode, and the tab and the edit command are checked at
            // once without waiting.
            manager.ToggleLiveModeCommand.Execute(null);
            Assert.Equal(tab, _root.CurrentTabIndex);
            Assert.True(edit.CanExecute(null));
            int messages = 0;
            // Any DeviceStateChangedMessage after live mode ends is counted. A fixed 500 ms sleep
            // is used because a message that never comes cannot be polled for.
            Messenger.Default.Register<DeviceStateChangedMessage>(this, m => messages++);
            _standIn.Console("terminal 1 off");
            Thread.Sleep(500);
            Messenger.Default.Unregister(this);
            _standIn.Console("terminal 2 off");
            Assert.Equal(0, messages);
            // Once live mode is off, LiveOn reads null rather than false, and the first safety
            // output's cause reads SAFETY_OUTPUT_OFF.
            Assert.Null(input.LiveOn);
            Assert.Equal(OffCauseType.SAFETY_OUTPUT_OFF, _root.OffCause.SafetyOutputs[0].Cause);
        }

        /// <summary>
        /// The first five block kinds each get ES2 as an input, and all but NOR and NOT also get
        /// ES1, so each block's live state follows its own logic.
        /// </summary>
        [Fact]
        public void LogicBlocksFollowTheirKind()
        {
            var manager = UsbManager();
            Project project = SampleProject();
            // ES2 sits on terminals 3 and 4, which this test never switches, so ES2 stays off
            // while terminals 1 and 2 go on.
            Input es2 = ProjectFactory.AddInput(project, project.Modules[0], "ES2", 3, 4);
            foreach (BlockElementDescriptor kind in BlockElementDescriptor.All.Take(5))
            {
                Block block = project.AddNewFunctionalBlock(kind, project.CreateDefaultBlockProperties(kind));
                ProjectFactory.Connect(project, es2, block);
                if (kind.ElementType != ElementType.NOR && kind.ElementType != ElementType.NOT)
                {
                    ProjectFactory.Connect(project, project.Inputs[0], block);
                }
            }
            SendConfirmed(project);

            // ES1 on, ES2 off: OR, NAND and XOR of the two, NOR and NOT of ES2 are all on.
            manager.ToggleLiveModeCommand.Execute(null);
            _standIn.Console("terminal 1 on");
            _standIn.Console("terminal 2 on");
            // Passes only when all five named blocks report LiveOn true at the same time.
            WaitFor(() => new[] { "OR1", "NAND1", "NOR1", "XOR1", "NOT1" }.All(n => _root.Functional.Pages[0].FunctionalLocationsVisible.Single(e => e.Name == n).LiveOn == true));
            manager.ToggleLiveModeCommand.Execute(null);
            // The terminals go off only after live mode has ended, which leaves them off again.
            _standIn.Console("terminal 1 off");
            _standIn.Console("terminal 2 off");
        }

        /// <summary>
        /// Two safe-guard devices are placed in ISDInputsArr[0]. In live mode the second one must
        /// show as on, and selecting it must report its offset and the live-device text.
        /// </summary>
        [Fact]
        public void IsdPageShowsTheLiveStatusOfADevice()
        {
            var manager = UsbManager();
            Project project = SampleProject();
            project.ISDInputsArr[0].Add(new ISDInput("Door 1", IsdNodeType.SafeGuard));
            project.ISDInputsArr[0].Add(new ISDInput("Door 2", IsdNodeType.SafeGuard));
            SendConfirmed(project);

            manager.ToggleLiveModeCommand.Execute(null);
            IsdPageVM page = null;
            // page is assigned inside the lambda, so the statements after the wait use the same
            // page object the wait saw.
            WaitFor(() => (page = _root.Isd.Pages[0]).LiveModeOn && page.Channel0[1].On);
            // Selecting index 1 in channel 0 moves DeviceOffset to 2 only once the selection is
            // processed, hence a second wait.
            page.CurrentIndexChannel0 = 1;
            WaitFor(() => page.DeviceOffset == 2);
            // DeviceID shows the translated XS_LiveDevice text for the root's current language.
            Assert.Equal(Translations.Current[_root.CurrentLanguage][TextKey.XS_LiveDevice], page.DeviceID);
            manager.ToggleLiveModeCommand.Execute(null);
            Assert.False(page.LiveModeOn);
        }

        /// <summary>Sends the project as the send dialog does, confirmed; the program then holds it as read back.</summary>
        private void SendConfirmed(Project project)
        {
            // Starts a send on the root's device through the send dialog's view model. The
            // password and confirm dialogs it opens are answered below in order.
            new SendConfigurationVM(project, _root.DeviceVM.Device).OnSendConfiguration(false, null, null);
            EnterPassword("1902");
            var confirm = WaitForDialog<ConfirmVM>();
            // The confirm dialog is filled in as a user would: scrolled to the bottom and agreed
            // before ConfirmCommand runs.
            confirm.HasScrolledToBottom = true;
            confirm.IsAgreed = true;
            confirm.ConfirmCommand.Execute(null);
            // Also matching the project name keeps a confirmed model left over from an earlier
            // send from ending the wait early.
            WaitFor(() => _root.ModelConfirmed != null && _root.Model.ProjectName == project.ProjectName);
        }
    }
}
