using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace CALVAVO.Common.Collections
{
  ///<summary>
  /// An observable list that also reports each change as one bulk change: CollectionChangedBulk
  /// carries all the items a change added (NewItems) and removed (OldItems).
  ///</summary>
  public interface IBulkObservableCollection<T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
  {
    ///<summary>Raised once for each change, with all the items it added and removed</summary>
    event NotifyCollectionChangedEventHandler CollectionChangedBulk;

    ///<summary>Adds an item</summary>
    void Add(T item);

    ///<summary>Removes an item; false when it was not there</summary>
    bool Remove(T item);
  }
}
