using System.Windows.Input;
using CALVAVO.Model;
using CALVAVO.Model.Element;

namespace CALVAVO.ViewModel.Info
{
    /// <summary>
    /// Info panel of a function block.
    /// </summary>
    public class InfoFunctionBlockVM : InfoviewBase<Block>
    {
        private ICommand _deleteCommand;

        public InfoFunctionBlockVM(Block block, Project project)
            : base(block, project)
        {
            ShowElement(block);
        }

        /// <summary>
        /// Deletes the block with its connections.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = CreateDeleteCommand(() => _project.DeleteFunctionalBlock(_model))); }
        }
    }
}
