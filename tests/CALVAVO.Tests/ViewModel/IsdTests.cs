/*
 * Drives the Equipment tab of an ISD project the way a user would. It adds ISD devices through the
 * controller's add-input list, then edits, renames and deletes them through the edit dialog. It
 * checks that the ISD page chains and the saved file follow these changes. Dialogs are found on
 * RootVM's DialogStack, and Single() there also checks that only one edit dialog is open at a
 * time.
 */
using System;
using System.IO;
using System.Linq;
using CALVAVO.Device;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.Services;
using CALVAVO.Tests.Model;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs.EditProperties;
using CALVAVO.ViewModel.Equipment;
using CALVAVO.ViewModel.Messages;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>ISD devices added on the Equipment tab of an ISD project, and the chains that follow them.</summary>
    [Collection("RootVM")]
    public class IsdTests : IDisposable
    {
        /// <summary>
        /// The .xsc file is the target of Save As in the first test; each instance gets its own
        /// file through the GUID.
        /// </summary>
        private readonly FileInfo _file = new FileInfo(Path.Combine(Path.GetTempPath(), "calvavo-isd-" + Guid.NewGuid().ToString("N") + ".xsc"));
        private readonly RootVM _root;

        public IsdTests()
        {
            // The model is an SC26_2ISDd project, so the add-input list offers an ISD entry.
            _root = new RootVM(new TestSettings(), new TestDialogs { SaveFile = _file }) { Model = ProjectFactory.NewProject(ModuleType.SC26_2ISDd) };
        }

        public void Dispose()
        {
            _root.Dispose();
            _file.Delete();
        }

        [Fact]
        public void DevicesAddedRenamedAndDeletedAreTheChainsOfTheIsdPage()
        {
            // Three devices are saved: the first on the offered chain, the second on chain index
            // 1, and the third on the offered chain again.
            Open(null).SaveCommand.Execute(null);
            Open(1).SaveCommand.Execute(null);
            Open(null).SaveCommand.Execute(null);
            // Inputs[2] is the third device added. It is renamed "Gate", and then the first device
            // is deleted.
            EditPropertiesVM dialog = Edit(_root.Model.Inputs[2]);
            ((EditPropertyNameVM)dialog.NameEditor).Value = "Gate";
            dialog.SaveCommand.Execute(null);
            Edit(_root.Model.Inputs[0]).DeleteCommand.Execute(null);

            _root.CurrentTabIndex = (int)PageEnum.ConfigisdPage;
            Assert.True(_root.Isd.IsVisible);
            // Each chain keeps exactly one device: the renamed one on chain 0, and the one on
            // chain 1 under its default name "ISD2".
            Assert.Equal(new[] { "Gate", "ISD2" }, new[] { _root.Isd.CurrentPage.Channel0, _root.Isd.CurrentPage.Channel1 }.Select(c => c.Single().Name));
            _root.SaveFileAsCommand.Execute(null);
            // Reading the saved file back checks that each input stores its chain index and that
            // the chain lists are built again from those indexes.
            Project read = new XmlProject(_file).ToProject();
            Assert.Equal(new[] { "ISD2 1", "Gate 0" }, read.ISDInputs.Select(i => i.Properties.Name.Value + " " + i.Properties.ISDChannel.Value));
            Assert.Equal(new[] { "Gate", "ISD2" }, read.ISDInputsArr.Take(2).Select(c => c.Single().NodeName));
        }

        [Fact]
        public void The33rdDeviceOnAChainIsRefused()
        {
            // Fills the chain offered first with MAXIMUM_ISD_DEVICES_PER_CHAIN devices.
            for (int i = 0; i < Constants.MAXIMUM_ISD_DEVICES_PER_CHAIN; i++)
            {
                Open(null).SaveCommand.Execute(null);
            }
            EditPropertiesVM dialog = Open(null);
            EditPropertyISDChannelVM chain = dialog.EditArea.Items.OfType<EditPropertyISDChannelVM>().Single();
            // With that chain full, the dialog offers chain index 1 instead.
            Assert.Equal(1, chain.Selected);
            // Choosing the full chain again makes Save unavailable, so the dialog cannot add one
            // more device there.
            chain.Selected = 0;
            Assert.False(dialog.SaveCommand.CanExecute(null));
        }

        /// <summary>The edit dialog of a new ISD device from the controller's add-input list, on the chain given or the one it offers.</summary>
        private EditPropertiesVM Open(int? chain)
        {
            AddInputVM add = _root.Equipment.Modules[0].AddInput;
            // Executing AddCommand with the ISD entry opens the device's edit dialog, but does not
            // yet add the device to the project.
            add.AddCommand.Execute(add.SafetyInputs.Single(r => r.Value.ElementType == ElementType.ISD).Value);
            EditPropertiesVM dialog = _root.DialogStack.OfType<EditPropertiesVM>().Single();
            if (chain != null)
            {
                dialog.EditArea.Items.OfType<EditPropertyISDChannelVM>().Single().Selected = chain.Value;
            }
            return dialog;
        }

        private EditPropertiesVM Edit(Input input)
        {
            // Edit dialogs for existing inputs are opened through the default messenger, which
            // RootVM listens to.
            Messenger.Default.Send(new EditObjectMessage(input));
            return _root.DialogStack.OfType<EditPropertiesVM>().Single();
        }
    }
}
