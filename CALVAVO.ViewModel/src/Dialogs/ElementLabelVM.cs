/*
 * Pairs a model element with the text used to label it, exposing both as read-only properties; the
 * values passed to the constructor are stored as given and never changed.
 */
using CALVAVO.Model.Element;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    public class ElementLabelVM : ViewModelBase 
    {
        private readonly Base _element;
        private readonly TextVM _label;

        public ElementLabelVM(Base element, TextVM label)
        {
            _element = element;
            _label = label;
        }

        public Base Element
        {
            get { return _element; }
        }

        public TextVM Label
        {
            get { return _label; }
        }
    }
}
