using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace CALVAVO.Common.Collections
{
  ///<summary>
  /// A read-only view of a BulkObservableCollection that follows it and passes on its bulk
  /// changes. Add and Remove are not supported, except where a derived copy says otherwise.
  ///</summary>
  public class ReadOnlyBulkObservableCollection<T> : ReadOnlyObservableCollection<T>, IBulkObservableCollection<T>
  {
    ///<summary>The collection viewed</summary>
    private readonly BulkObservableCollection<T> _list;

    ///<summary>Constructor over the collection to view</summary>
    internal ReadOnlyBulkObservableCollection(BulkObservableCollection<T> list)
      : base(list) {
      _list = list;
      _list.CollectionChangedBulk += List_CollectionChangedBulk;
    }

    ///<summary>Raised once for each change, with all the items it added and removed</summary>
    public event NotifyCollectionChangedEventHandler CollectionChangedBulk;

    ///<summary>The collection viewed, which derived copies keep up to date</summary>
    internal BulkObservableCollection<T> Inner {
      get {
        return _list;
      }
    }

    void IBulkObservableCollection<T>.Add(T item) {
      AddItem(item);
    }

    bool IBulkObservableCollection<T>.Remove(T item) {
      return RemoveItem(item);
    }

    ///<summary>What Add does: not supported here</summary>
    internal virtual void AddItem(T item) {
      throw (new NotSupportedException("The collection is read-only"));
    }

    ///<summary>What Remove does: not supported here</summary>
    internal virtual bool RemoveItem(T item) {
      throw (new NotSupportedException("The collection is read-only"));
    }

    ///<summary>Passes on a bulk change of the collection viewed</summary>
    private void List_CollectionChangedBulk(object sender, NotifyCollectionChangedEventArgs e) {
      NotifyCollectionChangedEventHandler handler = CollectionChangedBulk;
      if (handler != null) {
        handler(this, e);
      }
    }
  }
}
