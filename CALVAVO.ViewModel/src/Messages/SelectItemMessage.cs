namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Asks for an item to be added to the selection.
    /// </summary>
    public class SelectItemMessage
    {
        public SelectItemMessage(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }
}
