namespace CALVAVO.Model.InputTracking
{
    #region Using Directives

    using CALVAVO.Model.Element;

    #endregion

    /// <summary>An entry of an input tracking group: the status output that tracks the group.</summary>
    public class GroupEntry
    {
        public GroupEntry(StatusOutput statusOutput)
        {
            StatusOutput = statusOutput;
        }

        public StatusOutput StatusOutput { get; private set; }
    }
}
