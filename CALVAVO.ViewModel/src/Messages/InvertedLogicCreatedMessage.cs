namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Tells that inverted logic was created: a node source switched to inverted, or a logic element
    /// that inverts (NOT, XM_FC, XM_FO) was saved.
    /// </summary>
    public class InvertedLogicCreatedMessage
    {
    }
}
