namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Tells that connections of the project were added or removed.
    /// </summary>
    public class ConnectionsChangedMessage
    {
    }
}
