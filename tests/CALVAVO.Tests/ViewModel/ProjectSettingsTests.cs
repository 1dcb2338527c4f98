/*
 * Opens the project settings the way the info panel does and checks that the chosen controller
 * features decide the module type. Each test selects the project over the default messenger and
 * runs the info view's Edit command. It then finds the edit dialog on RootVM's DialogStack and
 * sets feature checkboxes by property type. Effects are checked on the model, on the IE tab and,
 * in one test, in a project saved and read back.
 */
using System;
using System.IO;
using System.Linq;
using CALVAVO.Common;
using CALVAVO.Device;
using CALVAVO.Model;
using CALVAVO.Model.Property;
using CALVAVO.Model.Services;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs.EditProperties;
using CALVAVO.ViewModel.Info;
using CALVAVO.ViewModel.Messages;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>The controller's features chosen in the project settings, opened from the project's info panel.</summary>
    [Collection("RootVM")]
    public class ProjectSettingsTests : IDisposable
    {
        private readonly FileInfo _file = new FileInfo(Path.Combine(Path.GetTempPath(), "calvavo-ps-" + Guid.NewGuid().ToString("N") + ".xsc"));
        private readonly RootVM _root;

        public ProjectSettingsTests()
        {
            // No Model is assigned here; the tests work on the project RootVM already holds.
            _root = new RootVM(new TestSettings(), new TestDialogs { SaveFile = _file });
        }

        public void Dispose()
        {
            _root.Dispose();
            _file.Delete();
        }

        [Fact]
        public void EthernetAndDisplayChosenMakeTheControllerAnSC26_2de()
        {
            EditPropertiesVM dialog = OpenSettings();
            // The chained assignment ticks both Ethernet and display support before a single save.
            Feature(dialog, PropertyType.HasEthernet).Value = Feature(dialog, PropertyType.DisplaySupport).Value = true;
            dialog.SaveCommand.Execute(null);

            Assert.Equal(ModuleType.SC26_2de, _root.Model.Modules[0].ModuleType);
            Assert.True(_root.IE.IsEthernetEnabled);
            // Save As writes to _file through TestDialogs, and reading it back checks that the
            // module type and Ethernet survive the file.
            _root.SaveFileAsCommand.Execute(null);
            Project read = new XmlProject(_file).ToProject();
            Assert.Equal(ModuleType.SC26_2de, read.Modules[0].ModuleType);
            Assert.True(read.IsEthernetEnabled);
        }

        [Fact]
        public void WithIsdOnDisplayExpansionAndEthernetAreOnAndLocked()
        {
            EditPropertiesVM dialog = OpenSettings();
            Feature(dialog, PropertyType.HasIsd).Value = true;
            dialog.SaveCommand.Execute(null);
            Assert.Equal(ModuleType.SC26_2ISDd, _root.Model.Modules[0].ModuleType);

            // The dialog is opened again, because the locked state is shown by a dialog built from
            // the saved settings.
            dialog = OpenSettings();
            Assert.All(new[] { PropertyType.DisplaySupport, PropertyType.IsExpandable, PropertyType.HasEthernet }.Select(t => Feature(dialog, t)),
                b => Assert.True(b.Value && !b.IsEnabled));
        }

        [Fact]
        public void AnSC10sAnalogInputTurnsOnEthernetThoughItIsHidden()
        {
            // ApplicationSettings.Instance is shared across tests, so the flag is turned off again
            // in finally.
            ApplicationSettings.Instance.AnalogInputFeature = true;
            try
            {
                // OnNewProject(true) replaces the model, and the dialog opened next is built from
                // the new project's settings.
                _root.OnNewProject(true);
                EditPropertiesVM dialog = OpenSettings();
                // The Ethernet checkbox is not offered for this project, yet saving the analog
                // input still sets the Ethernet property.
                Assert.DoesNotContain(dialog.BasicProperties.Items.OfType<EditPropertyBooleanVM>(), b => b.Property.Type == PropertyType.HasEthernet);
                Feature(dialog, PropertyType.HasAnalogInput).Value = true;
                dialog.SaveCommand.Execute(null);
                Assert.True(_root.Model.ProjectProperties.Find<CALVAVO.Model.Property.Boolean>(PropertyType.HasEthernet).Value);
            }
            finally
            {
                ApplicationSettings.Instance.AnalogInputFeature = false;
            }
        }

        private EditPropertiesVM OpenSettings()
        {
            // Selecting the project puts an InfoProjectVM in the selected item's info view, and
            // its Edit command opens the settings dialog.
            Messenger.Default.Send(new SelectItemMessage(_root.Model));
            ((InfoProjectVM)_root.SelectedItems.InfoView).EditCommand.Execute(null);
            return _root.DialogStack.OfType<EditPropertiesVM>().Single();
        }

        private static EditPropertyBooleanVM Feature(EditPropertiesVM dialog, PropertyType type)
        {
            // Single() throws when a feature's checkbox is not among the basic properties, so
            // every call also checks that the checkbox is there.
            return dialog.BasicProperties.Items.OfType<EditPropertyBooleanVM>().Single(b => b.Property.Type == type);
        }
    }
}
