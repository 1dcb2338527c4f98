using System.Windows.Input;
using CALVAVO.Model;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Info
{
    /// <summary>
    /// Info panel of a reference to an element on another page: the element itself, and the page
    /// where the element stands. Edit edits the element; the reference is not deleted here.
    /// </summary>
    public class InfoElementReferenceVM : InfoviewBase<ElementReference>
    {
        private ICommand _deleteCommand;

        public InfoElementReferenceVM(ElementReference reference, Project project)
            : base(reference, project)
        {
            ShowElement(MainElement);
            MainElementPage = TextVM.FromFunctionalPage(MainElement.Properties.MasterLocation.Value.Page);
        }

        public TextVM MainElementPage { get; private set; }

        private CALVAVO.Model.Element.Base MainElement
        {
            get { return _model.OutputNode.Owner.Parent; }
        }

        protected override object EditItem
        {
            get { return MainElement; }
        }

        public override ICommand DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = CreateDeleteCommand(null)); }
        }
    }
}
