namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Asks for an item to be taken out of the selection, for example because it was deleted.
    /// </summary>
    public class UnselectItemMessage
    {
        public UnselectItemMessage(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }
}
