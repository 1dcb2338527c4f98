using CALVAVO.Model.Element;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.LL
{
    /// <summary>
    /// One symbol of a ladder rung: a contact, a block or the safety output, at its cell of the
    /// rung's grid, named after the element it stands for.
    /// </summary>
    public class LLElementVM : ViewModelBase
    {
        /// <summary>
        /// The symbols, as LLElement2Image picks their pictures.
        /// </summary>
        public enum LadderElementType
        {
            NormallyOpenContact,
            NormallyOpenContactNAND,
            NormallyClosedContact,
            NormallyClosedContactNAND,
            DualContact,
            DualInvertedContact,
            PushButton,
            PressControl,
            SafetyOutput,
            SafetyOutputA,
            SafetyOutputB,
            BypassTimeLimit1,
            BypassTimeLimit2,
            BypassTimeLimit3,
            BypassTimeLimit4,
            TimedOffValue,
            TimedOnValue,
            DelayTimeLimit,
            XORGate,
            SRFlipFlop,
            RSFlipFlop,
            LinkVertical
        }

        public LLElementVM(LadderElementType type, Base element)
        {
            Type = type;
            Element = element;
            Label = new StringTextVM(element.FullName);
        }

        public LadderElementType Type { get; private set; }

        public Base Element { get; private set; }

        public TextVM Label { get; private set; }

        public int Row { get; internal set; }

        public int Column { get; internal set; }

        /// <summary>
        /// The symbol's width in pixels, which LLElement2Image takes with the type.
        /// </summary>
        public int Width
        {
            get { return 40; }
        }
    }
}
