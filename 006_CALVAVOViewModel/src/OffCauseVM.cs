using System.Collections.Generic;
using System.Linq;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using InputNode = CALVAVO.Model.Property.InputNode;
using CALVAVO.ViewModel.LL;
using CALVAVO.ViewModel.Messages;

namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The off causes: each safety output with the inputs whose signals reach it, any of which
    /// can turn it off. Out of live mode an output shows as off (not configured when nothing
    /// drives it) and each input as the stop that would turn it off; live mode sets the causes it
    /// reads. Built again when the project or its connections change.
    /// </summary>
    public class OffCauseVM : ViewModelBase
    {
        private readonly Project _project;
        private IList<OffCauseItemVM> _safetyOutputs;

        public OffCauseVM(Project project)
        {
            _project = project;
            MessengerInstance.Register<ModelUpdatedMessage>(this, m => Refresh());
            MessengerInstance.Register<ConnectionsChangedMessage>(this, m => Refresh());
            Refresh();
        }

        public IList<OffCauseItemVM> SafetyOutputs
        {
            get { return _safetyOutputs; }
            private set { Set(() => SafetyOutputs, ref _safetyOutputs, value); }
        }

        private void Refresh()
        {
            SafetyOutputs = _project.SafetyOutputs.Select(o =>
            {
                List<OffCauseItemVM> inputs = Inputs(o).Select(i => new OffCauseItemVM(i, OffCauseType.INPUT_STOP, null)).ToList();
                return new OffCauseItemVM(o, inputs.Count == 0 ? OffCauseType.SAFETY_OUTPUT_OUTPUT_NOT_CONFIGURED : OffCauseType.SAFETY_OUTPUT_OFF, inputs);
            }).ToList();
        }

        /// <summary>
        /// The elements without input nodes (inputs) at the far end of the signals that come
        /// into the element, through any blocks between, each once.
        /// </summary>
        private static IEnumerable<Base> Inputs(Base element)
        {
            return LLGridVM.Sources(element).SelectMany(s => s.Properties.OfType<InputNode>().Any() ? Inputs(s) : new[] { s }).Distinct();
        }
    }
}
