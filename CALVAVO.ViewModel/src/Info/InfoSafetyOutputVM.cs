using System.Windows.Input;
using CALVAVO.Model;
using CALVAVO.Model.Element;

namespace CALVAVO.ViewModel.Info
{
    /// <summary>
    /// Info panel of a safety output.
    /// </summary>
    public class InfoSafetyOutputVM : InfoviewBase<SafetyOutput>
    {
        private ICommand _deleteCommand;

        public InfoSafetyOutputVM(SafetyOutput safetyOutput, Project project)
            : base(safetyOutput, project)
        {
            ShowElement(safetyOutput);
        }

        /// <summary>
        /// Never executes: a safety output is not deleted, as in the edit dialog.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = CreateDeleteCommand(null)); }
        }
    }
}
