using System.Collections.Generic;
using System.Linq;
using CALVAVO.Model;
using CALVAVO.ViewModel.Messages;

namespace CALVAVO.ViewModel.LL
{
    /// <summary>
    /// The ladder logic tab: a rung for each safety output of the project, built again when the
    /// project or its connections change.
    /// </summary>
    public class LLTableVM : ViewModelBase
    {
        private readonly Project _project;
        private IList<LLGridVM> _rungs;

        public LLTableVM(Project project)
        {
            _project = project;
            MessengerInstance.Register<ModelUpdatedMessage>(this, m => Refresh());
            MessengerInstance.Register<ConnectionsChangedMessage>(this, m => Refresh());
            Refresh();
        }

        public IList<LLGridVM> Rungs
        {
            get { return _rungs; }
            private set { Set(() => Rungs, ref _rungs, value); }
        }

        private void Refresh()
        {
            Rungs = _project.SafetyOutputs.Select(o => new LLGridVM(o)).ToList();
        }
    }
}
