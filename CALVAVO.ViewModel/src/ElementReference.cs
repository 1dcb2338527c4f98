/*
 * Pairs an OutputNode with a Page in one object that cannot be changed from outside. The
 * constructor throws ArgumentNullException for either null, so both properties are set after
 * construction.
 */
using CALVAVO.Model.Functional;
using CALVAVO.Model.Property;

namespace CALVAVO.ViewModel
{
    public class ElementReference
    {
        public ElementReference(OutputNode outputNode, Page page)
        {
            if (outputNode == null)
            {
                throw new System.ArgumentNullException("outputNode");
            }

            if (page == null)
            {
                throw new System.ArgumentNullException("page");
            }

            this.OutputNode = outputNode;
            this.Page = page;
        }

        public OutputNode OutputNode { get; private set; }

        public Page Page { get; private set; }
    }
}
