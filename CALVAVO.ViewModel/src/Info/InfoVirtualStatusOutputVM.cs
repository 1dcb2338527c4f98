/*
 * Info panel view model for a virtual status output, shown as soon as it is built.
 */
using System.Windows.Input;
using CALVAVO.Model;
using CALVAVO.Model.Element;

namespace CALVAVO.ViewModel.Info
{
    /// <summary>
    /// Info panel of a virtual status output.
    /// </summary>
    public class InfoVirtualStatusOutputVM : InfoviewBase<VirtualStatusOutput>
    {
        private ICommand _deleteCommand;

        public InfoVirtualStatusOutputVM(VirtualStatusOutput virtualStatusOutput, Project project)
            : base(virtualStatusOutput, project)
        {
            ShowElement(virtualStatusOutput);
        }

        public override ICommand DeleteCommand
        {
            // Unlike the plain status output, deletion goes through the project's
            // DeleteVirtualStatusOutput, not DeleteEquipmentElement. The command is created on
            // first read and reused after that.
            get { return _deleteCommand ?? (_deleteCommand = CreateDeleteCommand(() => _project.DeleteVirtualStatusOutput(_model))); }
        }
    }
}
