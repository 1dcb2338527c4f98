/*
 * Exercises the equipment tab of a RootVM built on TestSettings and TestDialogs: each test takes
 * the project from root.Model and acts through root.Equipment, its commands and the dialogs they
 * push on root.DialogStack, then checks the model. Adding a module or an input only opens a
 * dialog; the model changes when that dialog's add or save command runs, and that same command
 * takes the dialog off the stack. Other steps call Project directly and check that the equipment
 * view models follow the model without any command. Every test disposes its RootVM in a finally
 * block, and the shared "RootVM" collection keeps xUnit from running these tests in parallel with
 * the others in it.
 */
using System.IO;
using System.Linq;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.Property.Selections.ProfinetLocation;
using CALVAVO.Model.Services;
using CALVAVO.Tests.Model;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Dialogs.EditProperties;
using CALVAVO.ViewModel.Equipment;
using Xunit;
using ModuleDescriptor = CALVAVO.Model.ModuleDescriptor;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>
    /// The equipment tab through RootVM.Equipment: modules added up to the project's limit, inputs
    /// on the free terminals of a module, virtual status outputs and the count of those left.
    /// </summary>
    [Collection("RootVM")]
    public class EquipmentTests
    {
        [Fact]
        public void ModulesAreAddedUntilTheProjectIsFull()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                EquipmentVM equipment = root.Equipment;
                // The XS8si descriptor is looked up once and used for every drop after the first
                // module is added.
                ModuleDescriptor xs8si = ModuleDescriptor.Lookup(ModuleType.XS8si);

                // AddModuleCommand only opens an AddModuleVM, which must be the single dialog on
                // the stack; the rows it offers include no controller.
                equipment.AddModuleCommand.Execute(null);
                var dialog = (AddModuleVM)root.DialogStack.Single();
                Assert.DoesNotContain(dialog.Modules, r => r.Value.IsController);
                // Adding the XS2so closes the dialog, and its two outputs follow the controller's
                // in SafetyOutputs, each named with its module's number as a prefix.
                dialog.AddCommand.Execute(ModuleDescriptor.Lookup(ModuleType.XS2so));
                Assert.Empty(root.DialogStack);
                Assert.Equal(new[] { "M0:SO1", "M0:SO2", "M1:SO1", "M1:SO2" }, project.SafetyOutputs.Select(o => o.FullName));

                // The rest are dropped on the drop point.
                while (equipment.DropModuleCommand.CanExecute(xs8si))
                {
                    // The loop ends only because DropModuleCommand refuses once the project is
                    // full; the assertions below check that this happens at exactly
                    // MAXIMUM_MODULES slots.
                    equipment.DropModuleCommand.Execute(xs8si);
                }

                Assert.True(project.IsFull);
                // Slots run from 0 up without gaps, with the controller's slot counted as the
                // first of the MAXIMUM_MODULES.
                Assert.Equal(Enumerable.Range(0, Constants.MAXIMUM_MODULES), equipment.Modules.Select(m => m.Module.SlotNumber));
                Assert.False(equipment.AddModuleCommand.CanExecute(null));
                // A new AddModuleVM on the full project marks every row unavailable, so the limit
                // shows in the dialog's rows as well as in the command.
                Assert.All(new AddModuleVM(project).Modules, r => Assert.False(r.IsAvailable));
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void AnInputChosenOnAModuleIsAddedWhenItsEditDialogSaves()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                ModuleVM controller = root.Equipment.Modules[0];
                // The controller's AddInput lists safety inputs as rows whose Value is a
                // PhysicalElementDescriptor, and exactly one row must be an emergency stop.
                PhysicalElementDescriptor eStop = controller.AddInput.SafetyInputs.Single(r => r.Value.ElementType == ElementType.EmergencyStop).Value;

                controller.AddInput.AddCommand.Execute(eStop);
                var editor = (EditPropertiesVM)root.DialogStack.Single();
                // The input is not yet in the project while its edit dialog is open.
                Assert.Empty(project.Inputs);
                editor.SaveCommand.Execute(null);

                Input input = project.Inputs.Single();
                // The first emergency stop on module 0 is named M0:ES1 and takes terminals 1 and
                // 2, the lowest free ones.
                Assert.Equal("M0:ES1", input.FullName);
                Assert.Equal(new[] { 1, 2 }, input.TerminalUser.Terminals.Select(t => t.Number));
                Assert.Empty(root.DialogStack);
                // Modules[0] is read again after the save, and its Inputs wrap the very Input
                // instance the project holds.
                EquipmentElementVM shown = root.Equipment.Modules[0].Inputs.Single();
                Assert.Same(input, shown.Element);

                // Selecting it marks it selected on its module.
                shown.SelectCommand.Execute(null);
                // IsSelectedItem is read from the module's Inputs as they stand after the select
                // command.
                Assert.True(root.Equipment.Modules[0].Inputs.Single().IsSelectedItem);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void ANewSafetyInputOffersItsStartupTestDebounceTimesAndSimultaneity()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                AddInputVM addInput = root.Equipment.Modules[0].AddInput;
                // Adding the emergency stop opens its edit dialog, which stays open here so that
                // its items can be read.
                addInput.AddCommand.Execute(addInput.SafetyInputs.Single(r => r.Value.ElementType == ElementType.EmergencyStop).Value);
                var dialog = (EditPropertiesVM)root.DialogStack.Single();

                // The basic section holds exactly one boolean property, and its English label
                // names the start-up test.
                Assert.Equal("Enable start-up test", dialog.BasicProperties.Items.OfType<EditPropertyBooleanVM>().Single().Label.Translate(Translations.EnglishCulture));
                // AdvancedCommand switches EditArea to the advanced items: two open/close time
                // editors and one simultaneity editor.
                dialog.AdvancedCommand.Execute(null);
                Assert.Equal(2, dialog.EditArea.Items.OfType<EditPropertyTimeOpenCloseVM>().Count());
                Assert.Single(dialog.EditArea.Items.OfType<EditPropertyEnumSimultaneity>());
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void InputsTakeFreeTerminalsAndDeletingOneFreesThem()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                // The module is added to the Project directly, and the equipment view model shows
                // it as Modules[1] with no command run.
                Module module = project.AddNewEquipmentModule(ModuleDescriptor.Lookup(ModuleType.XS8si));
                AddInputVM addInput = root.Equipment.Modules[1].AddInput;
                PhysicalElementDescriptor mat = addInput.SafetyInputs.Single(r => r.Value.ElementType == ElementType.SafetyMat).Value;

                // The default properties for a module and descriptor give the next free terminals;
                // a safety mat takes four, so the first mat gets 1 to 4 and the second 5 to 8.
                Input first = project.AddNewEquipmentElement(mat, project.CreateDefaultElementProperties(module, mat));
                Input second = project.AddNewEquipmentElement(mat, project.CreateDefaultElementProperties(module, mat));
                Assert.Equal(new[] { 1, 2, 3, 4 }, first.TerminalUser.Terminals.Select(t => t.Number));
                Assert.Equal(new[] { 5, 6, 7, 8 }, second.TerminalUser.Terminals.Select(t => t.Number));
                // The second mat's name is numbered after the first, giving SM2.
                Assert.Equal("SM2", second.Properties.Name.Value);
                Assert.Equal(new[] { first, second }, root.Equipment.Modules[1].Inputs.Select(i => i.Element));

                // All eight terminals are taken: nothing more can be added to the module.
                Assert.All(root.Equipment.Modules[1].AddInput.SafetyInputs.Concat(root.Equipment.Modules[1].AddInput.NonSafetyInputs),
                    r => Assert.True(r.LacksTerminals && !r.IsAvailable));
                Assert.False(root.Equipment.Modules[1].AddInput.AddCommand.CanExecute(mat));
                // With the terminals used up, the model itself refuses a further element by
                // throwing InvalidOperationException.
                Assert.Throws<System.InvalidOperationException>(() => project.AddNewEquipmentElement(mat, project.CreateDefaultElementProperties(module, mat)));

                // The connection is made first, so that the delete below must also remove it.
                ProjectFactory.Connect(project, first, project.SafetyOutputs[0]);
                project.DeleteEquipmentElement(first);
                Assert.Empty(project.FunctionalConnections);
                // The freed terminals 1 to 4 are the lowest free ones, so the next mat takes them
                // again.
                Assert.Equal(new[] { 1, 2, 3, 4 }, project.AddNewEquipmentElement(mat, project.CreateDefaultElementProperties(module, mat)).TerminalUser.Terminals.Select(t => t.Number));
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void VirtualStatusOutputsCountDownFromTheirLimit()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                EquipmentVM equipment = root.Equipment;
                // Before any output is added, the command's label counts 256 remaining.
                Assert.Equal("Add virtual status output (256 remaining)", equipment.AddVSOCommand.Label.Translate(Translations.EnglishCulture));

                equipment.AddVSOCommand.Execute(null);
                var dialog = (AddVSOVM)root.DialogStack.Single();
                // AddCommand stays disabled until an output is chosen in Selected.
                Assert.False(dialog.AddCommand.CanExecute(null));
                dialog.Selected = project.SafetyOutputs[0];
                dialog.AddCommand.Execute(null);
                Assert.Empty(root.DialogStack);

                var location = new ProfinetLocationValue(2, 5);
                // The second output is made with its source and a Profinet location given to the
                // constructor, with no dialog opened.
                var second = new AddVSOVM(project, project.SafetyOutputs[1], location);
                second.AddCommand.Execute(null);

                // Saved to an .xsc, they read back the same.
                var stream = new MemoryStream();
                new XmlProject(project).CopyToStream(stream);
                // Writing leaves the stream at its end, so it is rewound before the project is
                // read from it.
                stream.Position = 0;
                Project read = new XmlProject(stream).ToProject();
                // The describe delegate joins name, output number, the source's full name and the
                // location's text with spaces; with no location the text ends in a space.
                System.Func<VirtualStatusOutput, string> describe = v => string.Join(" ", v.Properties.Name.Value, v.Properties.VirtualStatusOutputNumber.Value,
                    v.Properties.InputSelector.Value.FullName, v.Properties.ProfinetLocation.Value);
                // Output numbers start at 0 and follow the order in which the outputs were added.
                var expected = new[] { "VSO1 0 M0:SO1 ", "VSO2 1 M0:SO2 3:5" };
                Assert.Equal(expected, project.VirtualStatusOutputs.Select(describe));
                Assert.Equal(expected, read.VirtualStatusOutputs.Select(describe));
                Assert.Equal(4, project.FeatureID);
                // Two outputs added bring the count in the label down from 256 to 254.
                Assert.Equal("Add virtual status output (254 remaining)", equipment.AddVSOCommand.Label.Translate(Translations.EnglishCulture));

                // The number of an output deleted is free again.
                project.DeleteVirtualStatusOutput(project.VirtualStatusOutputs[0]);
                Assert.Equal(255, project.TotalRemainingVirtualStatusOutputs);
                // After the delete, the default properties for a new output take number 0 again,
                // the lowest free one.
                Assert.Equal(0, project.CreateDefaultVirtualStatusOutputProperties(null, null).VirtualStatusOutputNumber.Value);
            }
            finally
            {
                root.Dispose();
            }
        }
    }
}
