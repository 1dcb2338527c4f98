namespace CALVAVO.Model.Property.Selections
{
    /// <summary>The element whose state a virtual status output sends.</summary>
    public class InputSelector : ValueOf<Element.Base>
    {
        public InputSelector(Element.Base initialValue) : base(PropertyType.InputSelector, initialValue)
        {
        }

        public override Base CreateCopy()
        {
            return new InputSelector(Value);
        }
    }
}
