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
            MessengerInstance.Register<DeviceStateChangedMessage>(this, OnDeviceStateChanged);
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
        /// Live mode: an element's state sets the cause of its items (an output with nothing
        /// driving it stays not configured); a message that is not live brings back the causes
        /// out of live mode.
        /// </summary>
        private void OnDeviceStateChanged(DeviceStateChangedMessage m)
        {
            if (!m.IsLive)
            {
                Refresh();
                return;
            }
            foreach (OffCauseItemVM output in SafetyOutputs)
            {
                if (output.Element == m.Element && output.Inputs.Count > 0)
                {
                    output.Cause = m.BitStateFault ? OffCauseType.SAFETY_OUTPUT_FAULT
                        : m.BitStateLive ? (m.BitStateControl ? OffCauseType.SAFETY_OUTPUT_ON : OffCauseType.SAFETY_OUTPUT_OFF_DELAY_PENDING)
                        : (m.BitStateControl ? OffCauseType.SAFETY_OUTPUT_ON_DELAY_PENDING : OffCauseType.SAFETY_OUTPUT_OFF);
                }
                foreach (OffCauseItemVM input in output.Inputs.Where(i => i.Element == m.Element))
                {
                    input.Cause = m.BitStateFault ? OffCauseType.INPUT_FAULT : m.BitStateLive ? OffCauseType.INPUT_RUN : OffCauseType.INPUT_STOP;
                }
            }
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
