namespace CALVAVO.Model
{
    /// <summary>
    /// The wire pieces that join the elements of a ladder rung where it branches: a branch opens
    /// below a TopT, goes on down through LeftT/RightT and Vertical, and closes at the elbows.
    /// </summary>
    public enum LadderCellType
    {
        Horizontal,
        Vertical,
        TopT,
        LeftT,
        RightT,
        LeftElbow,
        RightElbow
    }
}
