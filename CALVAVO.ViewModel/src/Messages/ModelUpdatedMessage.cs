namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Tells that the project changed, so views built from it are to be refreshed.
    /// </summary>
    public class ModelUpdatedMessage
    {
    }
}
