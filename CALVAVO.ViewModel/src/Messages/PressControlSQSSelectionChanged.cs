namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Tells that the SQS (dual pressure) inputs of a press control function block were turned
    /// on or off.
    /// </summary>
    public class PressControlSQSSelectionChanged
    {
        public PressControlSQSSelectionChanged(bool isSQSSelected, string pressControlName)
        {
            IsSQSSelected = isSQSSelected;
            PressControlName = pressControlName;
        }

        public bool IsSQSSelected { get; private set; }

        /// <summary>
        /// The name of the press control function block.
        /// </summary>
        public string PressControlName { get; private set; }
    }
}
