namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Tells that a single-channel E-stop connected to a press control SQS input was saved while
    /// the mute sensor input is not shown.
    /// </summary>
    public class SQSSingleChannelChangeMessage
    {
    }
}
