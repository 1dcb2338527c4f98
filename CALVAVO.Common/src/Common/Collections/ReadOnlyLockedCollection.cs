using System.Collections.Generic;

namespace CALVAVO.Common.Collections
{
  ///<summary>A collection of fixed contents: it never changes and cannot be changed</summary>
  public class ReadOnlyLockedCollection<T> : ReadOnlyBulkObservableCollection<T>
  {
    ///<summary>Constructor with the items to hold</summary>
    public ReadOnlyLockedCollection(IEnumerable<T> items)
      : base(new BulkObservableCollection<T>(items)) {
    }
  }
}
