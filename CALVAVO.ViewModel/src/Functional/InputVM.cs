namespace CALVAVO.ViewModel.Functional
{
    /// <summary>
    /// An input (a safety input, or a virtual non-safety input) on a functional page; its signal
    /// leaves through its output node.
    /// </summary>
    public class InputVM : FunctionalElementVM
    {
        public InputVM(FunctionalPageVM parent, Model.Element.Base input)
            : base(parent, input)
        {
        }
    }
}
