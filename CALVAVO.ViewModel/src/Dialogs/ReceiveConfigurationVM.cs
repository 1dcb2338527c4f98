using System;
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Communication;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// What to take from the connected controller, whose modules it shows: its configuration
    /// (read after the view-configuration password; the dialog closes when the read is applied),
    /// or only its wiring: a new project with the controller's modules, read from its model
    /// information, with no configuration read.
    /// </summary>
    public class ReceiveConfigurationVM : DialogBase
    {
        private readonly DeviceManagerVM _deviceManager;
        private StandardCommand _importConfigCommand;
        private StandardCommand _importWiringCommand;

        public ReceiveConfigurationVM(DeviceManagerVM deviceManager, ReadModelInformationService modelInformation)
        {
            _deviceManager = deviceManager;
            ModelInformation = modelInformation;
        }

        public ReadModelInformationService ModelInformation { get; private set; }

        /// <summary>The controller's modules, base first.</summary>
        public IEnumerable<TextVM> Modules
        {
            get { return new[] { ModelInformation.BaseModuleInformation }.Concat(ModelInformation.ExpansionModules).Select(TextVM.FromModuleInformation).ToList(); }
        }

        public StandardCommand ImportConfigCommand
        {
            get
            {
                if (_importConfigCommand == null)
                {
                    _importConfigCommand = new StandardCommand(() => _deviceManager.OnRead(null)) { Label = TextVM.FromTextKey(TextKey.BUTTON_IMPORT_CONFIG) };
                }

                return _importConfigCommand;
            }
        }

        public StandardCommand ImportWiringCommand
        {
            get
            {
                if (_importWiringCommand == null)
                {
                    _importWiringCommand = new StandardCommand(() =>
                    {
                        if (!RootVM.ModelIsSaved)
                        {
                            var result = RootVM.DialogProvider.AskSaveDontCancel();
                            if (result == SaveCancelResult.CANCEL)
                            {
                                return;
                            }
                            if (result == SaveCancelResult.SAVE)
                            {
                                if (!RootVM.OnSave())
                                {
                                    return;
                                }
                            }
                        }
                        OnImportWiring(null);
                    }) { Label = TextVM.FromTextKey(TextKey.BUTTON_IMPORT_WIRING) };
                }

                return _importWiringCommand;
            }
        }

        /// <summary>
        /// Makes the project a new one with the controller's modules in their order; then closes
        /// and runs onSuccess (live mode goes on from there).
        /// </summary>
        public void OnImportWiring(Action onSuccess)
        {
            var controller = CALVAVO.Model.ModuleDescriptor.Lookup(ModelInformation.BaseModuleInformation.ModuleDescriptor.ModuleType);
            var project = new Project(Project.DefaultProjectProperties, controller.CreateDefaultProperties(), Project.DefaultEthernetProperties, true, controller.MasterId);
            int slot = 1;
            foreach (ModuleInformation module in ModelInformation.ExpansionModules)
            {
                project.Modules.Add(new Module(slot++, CALVAVO.Model.ModuleDescriptor.Lookup(module.ModuleDescriptor.ModuleType).CreateDefaultProperties()));
            }

            RootVM.Model = project;
            RootVM.ModelFile = null;
            Close();
            if (onSuccess != null)
            {
                onSuccess();
            }
        }
    }
}
