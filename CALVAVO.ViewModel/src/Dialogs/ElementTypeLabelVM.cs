/*
 * Pairs an element type with its label and a tooltip text. The tooltip reuses the label except for
 * Ethernet: when the root model reports no ISD, the update-device message is used instead. The
 * choice is made once, in the constructor, and is never revisited.
 */
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    public class ElementTypeLabelVM : ViewModelBase 
    {
        private readonly ElementType _elementType;
        private readonly TextVM _label;
        private readonly TextVM _tip;


        public ElementTypeLabelVM(ElementType elementType, TextVM label)
        {

            _elementType = elementType;
            _label = label;
            // The tip starts as the same TextVM instance as the label, and only the Ethernet check
            // below can replace it.
            _tip = label;
            if (_elementType == ElementType.Ethernet)
            {
                // Reads RootVM during construction, so the root model's HasIsd value at that
                // moment fixes the tip for the object's lifetime.
                if (!this.RootVM.Model.HasIsd)
                {
                    _tip = TextVM.Create(TextKey.UpdateDeviceMsgISD);
                }
            }

        }

        public ElementType ElementType
        {
            get { return _elementType; }
        }

        public TextVM Label
        {
            get { return _label; }
        }

        public TextVM Tip
        {
            get { return _tip; }
        }
    }
}
