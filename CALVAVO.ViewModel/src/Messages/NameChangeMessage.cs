namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Tells that an input was renamed, so names copied elsewhere can follow.
    /// </summary>
    public class NameChangeMessage
    {
        public NameChangeMessage(string oldName, string newName)
        {
            OldName = oldName;
            NewName = newName;
        }

        public string OldName { get; private set; }

        public string NewName { get; private set; }
    }
}
