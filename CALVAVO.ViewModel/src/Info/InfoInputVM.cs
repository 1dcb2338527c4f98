using System;
using System.Windows.Input;
using CALVAVO.Model;
using CALVAVO.Model.Element;

namespace CALVAVO.ViewModel.Info
{
    /// <summary>
    /// Info panel of an input on a module, or of a virtual non-safety input.
    /// </summary>
    public class InfoInputVM : InfoviewBase<Base>
    {
        private ICommand _deleteCommand;

        public InfoInputVM(Base input, Project project)
            : base(input, project)
        {
            ShowElement(input);
        }

        /// <summary>
        /// An input on a module is deleted as the edit dialog deletes it; a virtual non-safety
        /// input is not deleted here.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = CreateDeleteCommand(_model is Input ? (Action)(() => _project.DeleteEquipmentElement(_model)) : null);
                }
                return _deleteCommand;
            }
        }
    }
}
