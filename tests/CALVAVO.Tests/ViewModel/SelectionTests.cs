/*
 * Drives RootVM's selection only through the static MVVM Light default messenger, then checks
 * which info view root.SelectedItems builds and what its commands do. SelectItemMessage replaces
 * the selection with one item or an array of items, and UnselectItemMessage removes one item. The
 * info view then switches between single-element views, the multi-item view and null. Tests that
 * register on Messenger.Default unregister in finally before disposing the root, because otherwise
 * a recipient left behind would keep recording messages from later tests.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Device;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.Property;
using CALVAVO.Tests.Model;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs.EditProperties;
using CALVAVO.ViewModel.Info;
using CALVAVO.ViewModel.Messages;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>
    /// The selection through the messages that the views send, and the info panel that RootVM's
    /// SelectedItemsVM makes for it.
    /// </summary>
    [Collection("RootVM")]
    public class SelectionTests
    {
        [Fact]
        public void OneItemGivesItsInfoViewAndSeveralTheMultiItemView()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            var changes = new List<object[]>();
            // ToArray copies the items at the time of each message, so the last entry shows the
            // selection after the latest change.
            Messenger.Default.Register<SelectionChangedMessage>(this, m => changes.Add(m.SelectedItems.ToArray()));
            try
            {
                Project project = root.Model;
                // The test takes the first two safety outputs of the root's starting project.
                SafetyOutput so1 = project.SafetyOutputs[0], so2 = project.SafetyOutputs[1];

                Messenger.Default.Send(new SelectItemMessage(so1));
                var info = Assert.IsType<InfoSafetyOutputVM>(root.SelectedItems.InfoView);
                Assert.Equal("M0:SO1", info.Name);
                // A safety output's panel cannot delete it.
                Assert.False(info.DeleteCommand.CanExecute(null));

                // The panel follows the element it shows.
                so1.Properties.Name.Value = "Press";
                // The shown name joins the module name and the element name, "M0" and "Press"
                // giving "M0:Press".
                Assert.Equal("M0:Press", info.Name);

                // Selecting the module replaces the single selection instead of adding to it.
                Messenger.Default.Send(new SelectItemMessage(project.Modules[0]));
                Assert.Equal("M0", Assert.IsType<InfoModuleVM>(root.SelectedItems.InfoView).Name);

                // An array selects several items at once; the multi-item panel keeps them in the
                // order sent.
                Messenger.Default.Send(new SelectItemMessage(new object[] { so1, so2 }));
                Assert.Equal(new object[] { so1, so2 }, Assert.IsType<InfoMultiItemVM>(root.SelectedItems.InfoView).Items);
                Assert.Equal(new object[] { so1, so2 }, changes.Last());

                Messenger.Default.Send(new UnselectItemMessage(so1));
                // Unselecting one of two items leaves a single item, so the panel goes back to a
                // single-element view, now for so2.
                Assert.Equal("M0:SO2", Assert.IsType<InfoSafetyOutputVM>(root.SelectedItems.InfoView).Name);

                // A new project leaves nothing selected.
                root.Model = ProjectFactory.NewProject(ModuleType.SC26_2de);
                // Replacing the model clears the selection, and the last change message carries no
                // items.
                Assert.Null(root.SelectedItems.InfoView);
                Assert.Empty(changes.Last());
            }
            finally
            {
                Messenger.Default.Unregister(this);
                root.Dispose();
            }
        }

        [Fact]
        public void DeletingFromThePanelRemovesTheElementAndItsSelection()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                Input input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
                // The connection to the first safety output lets the test show that deleting the
                // input also removes its connection.
                ProjectFactory.Connect(project, input, project.SafetyOutputs[0]);

                Messenger.Default.Send(new SelectItemMessage(input));
                // The panel is held as IInfoView, so the delete goes through the interface rather
                // than the concrete view model.
                IInfoView info = Assert.IsType<InfoInputVM>(root.SelectedItems.InfoView);
                info.DeleteCommand.Execute(null);

                // Deleting removes the input and its functional connection, then clears both the
                // selection and the panel.
                Assert.Empty(project.Inputs);
                Assert.Empty(project.FunctionalConnections);
                Assert.Empty(root.SelectedItems.SelectedItems);
                Assert.Null(root.SelectedItems.InfoView);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void TheProjectsPropertiesAreEditedThroughItsInfoPanel()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            var edits = new List<EditObjectMessage>();
            // Records every EditObjectMessage so the test can see which item the edit command
            // asked to edit.
            Messenger.Default.Register<EditObjectMessage>(this, edits.Add);
            try
            {
                Project project = root.Model;
                project.ProjectName = "Line 4";
                Messenger.Default.Send(new SelectItemMessage(project));
                var info = Assert.IsType<InfoProjectVM>(root.SelectedItems.InfoView);
                Assert.Equal("Line 4", info.ProjectName);

                // The edit command sends one message for the project, and RootVM answers by
                // pushing an EditPropertiesVM onto its DialogStack.
                info.EditCommand.Execute(null);
                Assert.Same(project, edits.Single().Item);
                EditPropertiesVM dialog = root.DialogStack.OfType<EditPropertiesVM>().Single();
                // Single fails unless exactly one text editor among the basic properties edits the
                // project name.
                dialog.BasicProperties.Items.OfType<EditPropertyTextVM>().Single(e => e.Property.Type == PropertyType.ProjectName).Value = "Line 5";
                // Saving closes the dialog and writes the name to the project, and the open panel
                // shows it without a new selection.
                dialog.SaveCommand.Execute(null);

                Assert.Empty(root.DialogStack);
                Assert.Equal("Line 5", project.ProjectName);
                Assert.Equal("Line 5", info.ProjectName);
            }
            finally
            {
                Messenger.Default.Unregister(this);
                root.Dispose();
            }
        }
    }
}
