namespace CALVAVO.ViewModel.Functional
{
    /// <summary>
    /// A logic or function block on a functional page, with its input points and its output node.
    /// </summary>
    public class FunctionBlockVM : FunctionalElementVM
    {
        public FunctionBlockVM(FunctionalPageVM parent, Model.Element.Block functionBlock)
            : base(parent, functionBlock)
        {
        }

        public Model.Element.Block FunctionBlock
        {
            get { return (Model.Element.Block)Element; }
        }
    }
}
