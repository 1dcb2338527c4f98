/*
 * Exercises the basic commands, dialogs and root view model. StandardCommand and its generic form
 * run their action only when their test allows it, and they raise CanExecuteChanged when asked.
 * EditModeCommand also refuses while the messenger it was given reports live mode. RootVM, created
 * on the default messenger, keeps a DialogStack: a dialog joins it when shown or sent in a
 * ShowDialogMessage and leaves it when closed. RootVM also falls back to English for an unknown
 * stored language. The last test builds KVPInfo rows from a project's properties.
 */
using System;
using System.Linq;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Messages;
using CALVAVO.ViewModel.Text;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another. The tests in this collection share
    /// Messenger.Default through RootVM, so they must not overlap.
    /// </summary>
    [Collection("RootVM")]
    public class CoreTests
    {
        [Fact]
        public void StandardCommandAsksItsTestAndRaisesCanExecuteChanged()
        {
            bool allowed = false;
            int runs = 0;
            var command = new StandardCommand(() => runs++, () => allowed) { Label = new StringTextVM("Go") };
            int raised = 0;
            command.CanExecuteChanged += (s, e) => raised++;

            Assert.False(command.CanExecute(null));
            // The test returns false, so Execute must not run the action and runs stays 0.
            command.Execute(null);
            Assert.Equal(0, runs);

            allowed = true;
            // Setting allowed alone raised no event, because the count is still 0 until this call
            // makes it 1.
            command.RaiseCanExecuteChanged();
            Assert.Equal(1, raised);
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            Assert.Equal(1, runs);
            Assert.Equal("Go", command.Label.Translate(null));

            // A command built with no test reports that it can execute.
            Assert.True(new StandardCommand(() => { }).CanExecute(null));
        }

        [Fact]
        public void GenericAndEditModeCommandsPassTheParameter()
        {
            string seen = null;
            var command = new StandardCommand<string>(s => seen = s, s => s != "no");
            Assert.False(command.CanExecute("no"));
            command.Execute("yes");
            Assert.Equal("yes", seen);

            int runs = 0;
            // The test is runs == 0, so the first Execute runs the action and the second is
            // refused, leaving runs at 1.
            var edit = new EditModeCommand(new Messenger(), () => runs++, () => runs == 0);
            edit.Execute(null);
            edit.Execute(null);
            Assert.Equal(1, runs);
            Assert.False(edit.CanExecute(null));

            int? edited = null;
            new EditModeCommand<int>(new Messenger(), i => edited = i).Execute(7);
            Assert.Equal(7, edited);

            // In live mode an edit command cannot execute, and it asks again when live mode ends.
            var messenger = new Messenger();
            // A fresh messenger keeps this command apart from the others. The first message puts
            // it in live mode and the second ends it. Each raises CanExecuteChanged, hence the
            // count of 2.
            var live = new EditModeCommand(messenger, () => runs++);
            int asked = 0;
            live.CanExecuteChanged += (s, e) => asked++;
            messenger.Send(new DeviceStateChangedMessage(true, CALVAVO.Model.Services.OperatingStateType.NORMAL, null, null, null));
            Assert.False(live.CanExecute(null));
            messenger.Send(new DeviceStateChangedMessage(false, CALVAVO.Model.Services.OperatingStateType.NORMAL, null, null, null));
            Assert.True(live.CanExecute(null));
            Assert.Equal(2, asked);
        }

        [Fact]
        public void DialogStackHoldsEachShownDialogUntilItCloses()
        {
            // RootVM lives on the default messenger, as in the program; it is disposed at the end.
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                // Find returns the RootVM registered on the given messenger.
                Assert.Same(root, RootVM.Find(Messenger.Default));

                var alert = new AlertVM(new StringTextVM("Stop")) { ShowWarningIcon = true };
                // Show pushes the alert, just as sending ShowDialogMessage pushes the error
                // dialog, so the stack keeps the order in which they were shown.
                alert.Show();
                var error = new ExceptionDialogVM(new InvalidOperationException("broken"), new StringTextVM("Failed"), true, false);
                Messenger.Default.Send(new ShowDialogMessage(error));
                Assert.Equal(new DialogBase[] { alert, error }, root.DialogStack);
                Assert.Equal("broken", error.ExceptionMessage);
                Assert.Equal(string.Empty, error.Details);

                bool closed = false;
                alert.RequestClose += (s, e) => closed = true;
                // Cancelling raises RequestClose and takes the alert off the stack, leaving only
                // the error dialog.
                alert.CancelCloseCommand.Execute(null);
                Assert.True(closed);
                Assert.Equal(new DialogBase[] { error }, root.DialogStack);

                error.Close();
                Assert.Empty(root.DialogStack);

                // Inverted logic created: the alert of its own.
                Messenger.Default.Send(new InvertedLogicCreatedMessage());
                // The message alone puts exactly one dialog on the stack, and that dialog is of
                // this type.
                Assert.IsType<AlertInvertedLogicVM>(root.DialogStack.Single()).Close();

                // A dialog added directly (as App does) also leaves when it closes.
                var grid = new KVPGridDialogVM(new CALVAVO.Common.Collections.BulkObservableCollection<KVPInfo>(), new CALVAVO.Common.Collections.BulkObservableCollection<System.Windows.Input.ICommand>());
                // A dialog added straight to the stack, not shown through a message, still leaves
                // it when closed.
                root.DialogStack.Add(grid);
                grid.Close();
                Assert.Empty(root.DialogStack);
            }
            finally
            {
                root.Dispose();
            }

            // After Dispose, Find returns null, and a dialog shown afterwards no longer reaches
            // the old stack.
            Assert.Null(RootVM.Find(Messenger.Default));
            new AlertVM(new StringTextVM("after")).Show();
            Assert.Empty(root.DialogStack);
        }

        [Fact]
        public void RootVMStartsInTheStoredLanguageOrEnglish()
        {
            // The stored tag matches no known language, so the root starts in English.
            var settings = new TestSettings { Language = "xx-unknown" };
            var root = new RootVM(settings, new TestDialogs());
            try
            {
                Assert.Equal("en", root.CurrentLanguage.IetfLanguageTag);
                Assert.Contains(root.Languages, l => l.IetfLanguageTag == "en");
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void KVPInfoListsTheProjectPropertiesWithTheirValues()
        {
            var project = CALVAVO.Tests.Model.ProjectFactory.NewProject(CALVAVO.Device.ModuleType.SC26_2);
            project.Author = "Ada";

            // One row is expected for every property in the project's collection.
            var rows = KVPInfo.FromProperties(project.ProjectProperties, KVPInfo.KVPLocation.QuickView).ToArray();

            Assert.Equal(project.ProjectProperties.Count(), rows.Length);
            KVPInfo author = rows.Single(r => r.Property == project.ProjectProperties.Author);
            Assert.Equal("Ada", author.Value.Translate(null));
            // The key of each row must give non-empty English text.
            Assert.False(string.IsNullOrEmpty(author.Key.Translate(CALVAVO.Language.Translations.EnglishCulture)));
        }
    }
}
