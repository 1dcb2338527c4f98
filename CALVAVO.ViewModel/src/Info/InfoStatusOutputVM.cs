/*
 * Info panel view model for a status output. The constructor hands the element to the base's
 * ShowElement at once. Its delete command, built on first read and then reused, removes the
 * element through the project's DeleteEquipmentElement.
 */
using System.Windows.Input;
using CALVAVO.Model;
using CALVAVO.Model.Element;

namespace CALVAVO.ViewModel.Info
{
    /// <summary>
    /// Info panel of a status output.
    /// </summary>
    public class InfoStatusOutputVM : InfoviewBase<StatusOutput>
    {
        private ICommand _deleteCommand;

        public InfoStatusOutputVM(StatusOutput statusOutput, Project project)
            : base(statusOutput, project)
        {
            ShowElement(statusOutput);
        }

        public override ICommand DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = CreateDeleteCommand(() => _project.DeleteEquipmentElement(_model))); }
        }
    }
}
