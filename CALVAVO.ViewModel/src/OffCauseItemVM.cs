using System.Collections.Generic;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel
{
    /// <summary>
    /// A safety output or an input in the off causes, with its cause; an output has the inputs
    /// that can turn it off, an input none.
    /// </summary>
    public class OffCauseItemVM : ViewModelBase
    {
        private OffCauseType _cause;

        public OffCauseItemVM(Base element, OffCauseType cause, IList<OffCauseItemVM> inputs)
        {
            Element = element;
            Name = new StringTextVM(element.FullName);
            _cause = cause;
            Inputs = inputs ?? new OffCauseItemVM[0];
        }

        public Base Element { get; private set; }

        public TextVM Name { get; private set; }

        public IList<OffCauseItemVM> Inputs { get; private set; }

        /// <summary>
        /// Set by live mode to the cause the controller reports.
        /// </summary>
        public OffCauseType Cause
        {
            get { return _cause; }
            set
            {
                if (Set(() => Cause, ref _cause, value))
                {
                    RaisePropertyChanged(() => CauseText);
                }
            }
        }

        public TextVM CauseText
        {
            get { return TextVM.FromOffCauseType(_cause); }
        }
    }
}
