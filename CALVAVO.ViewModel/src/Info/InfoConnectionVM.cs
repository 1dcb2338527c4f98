using System.Windows.Input;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Functional;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Info
{
    /// <summary>
    /// Info panel of a functional connection: the elements it goes from and to.
    /// </summary>
    public class InfoConnectionVM : InfoviewBase<Connection>
    {
        private ICommand _deleteCommand;

        public InfoConnectionVM(Connection connection, Project project)
            : base(connection, project)
        {
            Type = TextVM.FromTextKey(TextKey.CONNECTION);
            From = connection.Output.Owner.Parent.FullName;
            To = connection.Input.Owner.Parent.FullName;
        }

        public string From { get; private set; }

        public string To { get; private set; }

        protected override object EditItem
        {
            get { return null; }
        }

        /// <summary>
        /// Takes the connection out of the project.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = CreateDeleteCommand(() => _project.FunctionalConnections.Remove(_model))); }
        }
    }
}
