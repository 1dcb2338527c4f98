namespace CALVAVO.Model.Query
{
    /// <summary>
    /// One item a query found, with the flags that say whether it can be used (IsAvailable) and
    /// why not.
    /// </summary>
    public class Result<T> : Flags
    {
        #region Constructors

        public Result(T value)
        {
            Value = value;
        }

        #endregion Constructors

        #region Properties

        public T Value { get; private set; }

        #endregion Properties
    }
}
