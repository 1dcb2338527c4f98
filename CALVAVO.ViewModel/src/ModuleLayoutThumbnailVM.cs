/*
 * Exposes a project's module collection to a thumbnail layout view and supplies select and edit
 * commands for its items. Each command is created on first access, and the same instance is
 * returned afterwards. Selecting a module broadcasts it as a SelectItemMessage on the view model's
 * messenger so other listeners can act on it.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using CALVAVO.Common.Collections;
using CALVAVO.Model;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Messages;

namespace CALVAVO.ViewModel
{
    public class ModuleLayoutThumbnailVM : ViewModelBase
    {
        private readonly IBulkObservableCollection<Module> _modules;
        private EditModeCommand<Module> _editCommand;
        private ICommand _selectCommand;
        public ModuleLayoutThumbnailVM(Project model)
        {
            // Holds whatever collection model.Modules returns; the constructor makes no copy.
            _modules = model.Modules;
            
        }

        public Project Model { get; private set; }
        public IBulkObservableCollection<Module> Modules
        {
            get { return _modules; }
        }

        public EditModeCommand<Module> EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    // The command receives the view model's messenger together with the handler.
                    _editCommand = new EditModeCommand<Module>(this.MessengerInstance, this.OnEdit);
                }
                return _editCommand;
            }
        }
        public ICommand SelectCommand
        {
            get
            {
                if (_selectCommand == null)
                {
                    _selectCommand = new StandardCommand<Module>(this.OnSelect);
                }
                return _selectCommand;
            }
        }

        protected void OnSelect(Module module)
        {
            this.MessengerInstance.Send(new SelectItemMessage(module));
        }
        
        
        protected void OnEdit(Module module)
        {
        }

    }
}
