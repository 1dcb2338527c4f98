namespace CALVAVO.Model.Property
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>A time value that is set in steps of Increment.</summary>
    public interface ITimeLimit
    {
        TimeSpan Increment { get; }

        TimeSpan Value { get; set; }
    }
}
