/*
 * Shows a project's properties in an info panel by copying the author, configuration name, project
 * name, notes and one-line (QuickView) rows from the project's property set into notifying
 * properties. It recopies all of them whenever the project raises PropertyChanged. Edit sends an
 * EditObjectMessage for the project through the messenger, and Delete can never execute.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CALVAVO.Common.WeakEvents;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Text;
using CALVAVO.ViewModel.Messages;
using CALVAVO.Model;
using CALVAVO.Model.Property;

namespace CALVAVO.ViewModel.Info
{
    public class InfoProjectVM : ViewModelBase, IInfoView
    {
        private readonly Project _project;
        private IEnumerable<KVPInfo> _properties;
        private string _author;
        private string _configurationName;
        private string _projectName;
        private string _notes;
        private EditModeCommand _editCommand;

        public InfoProjectVM(Project project)
        {
            _project = project;

            // The subscription is weak, so the project does not keep this panel alive. The direct
            // call with nulls fills the values once at construction, which works because the
            // handler ignores its arguments.
            _project.PropertyChangedWeakSubscribe(this, (t, s, e) => t.project_PropertyChanged(s, e));
            project_PropertyChanged(null, null);
        }

        private void project_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any change on the project refreshes all five values, whatever property changed.
            // ToArray takes the rows once, so each refresh hands the view a new array, and Set
            // always reports it as changed.
            Properties = KVPInfo.FromProperties(_project.ProjectProperties, KVPInfo.KVPLocation.QuickView).ToArray();
            Author = _project.ProjectProperties.Author.Value;
            ConfigurationName = _project.ProjectProperties.ConfigurationName.Value;
            ProjectName = _project.ProjectProperties.ProjectName.Value;
            Notes = _project.ProjectProperties.Note.Value;
        }

        public IEnumerable<KVPInfo> Properties
        {
            get { return _properties; }
            private set { Set(() => Properties, ref _properties, value); }
        }

        public string Author
        {
            get { return _author; }
            private set { Set(() => Author, ref _author, value); }
        }

        public string ConfigurationName
        {
            get { return _configurationName; }
            private set { Set(() => ConfigurationName, ref _configurationName, value); }
        }

        public string ProjectName
        {
            get { return _projectName; }
            private set { Set(() => ProjectName, ref _projectName, value); }
        }

        public string Notes
        {
            get { return _notes; }
            private set { Set(() => Notes, ref _notes, value); }
        }

        public ICommand DeleteCommand
        {
            get
            {
                // A new command is built at each read, and its CanExecute returns false, so a
                // project cannot be deleted from this panel.
                return new StandardCommand(
                    () => { },
                    () => { return false; });
            }
        }

        public EditModeCommand EditCommand
        {
            get
            {
                // The command is created on first read and reused afterwards, so its label is set
                // only once.
                if (_editCommand == null)
                {
                    _editCommand = new EditModeCommand(
                        MessengerInstance,
                        OnEdit,
                        CanEdit);
                    _editCommand.Label = TextVM.FromTextKey(Language.TextKey.btnEdit);
                }
                return _editCommand;
            }
        }

        private void OnEdit()
        {
            EditObjectMessage message = new EditObjectMessage(_project);
            MessengerInstance.Send(message);
        }

        /// <summary>
        /// Editing is offered for every project, with no condition.
        /// </summary>
        private bool CanEdit()
        {
            return true;
        }
    }
}
