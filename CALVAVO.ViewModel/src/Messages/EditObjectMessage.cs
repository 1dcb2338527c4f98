namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Asks for an object of the project (an element, a function block, the project itself) to
    /// be opened for editing.
    /// </summary>
    public class EditObjectMessage
    {
        public EditObjectMessage(object item)
            : this(item, null)
        {
        }

        /// <summary>
        /// The context travels with the item to whoever edits it; every sender passes null so far.
        /// </summary>
        public EditObjectMessage(object item, object context)
        {
            Item = item;
            Context = context;
        }

        public object Item { get; private set; }

        public object Context { get; private set; }
    }
}
