using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace CALVAVO.Common.Collections
{
  ///<summary>
  /// A live copy that holds one item made from each of the source's items, in the source's order.
  /// An item is made by create when its source item comes in; each time the source changes, update
  /// gives the item again for each source item kept (it may return the item it is given). Items
  /// added to the copy itself follow those made from the source, and only those can be removed.
  ///</summary>
  public class TransformBulkObservableCollection<TSrc, TDst> : ReadOnlyBulkObservableCollection<TDst>
  {
    ///<summary>The collection transformed</summary>
    private readonly IBulkObservableCollection<TSrc> _source;

    ///<summary>Makes the item for a new source item</summary>
    private readonly Func<TSrc, TDst> _create;

    ///<summary>Gives the item for a kept source item and its current item</summary>
    private readonly Func<TSrc, TDst, TDst> _update;

    ///<summary>Each source item with the item made from it, in the source's order</summary>
    private List<KeyValuePair<TSrc, TDst>> _made = new List<KeyValuePair<TSrc, TDst>>();

    ///<summary>Items added to the copy itself</summary>
    private readonly List<TDst> _added = new List<TDst>();

    ///<summary>Constructor over the source and the two functions</summary>
    internal TransformBulkObservableCollection(IBulkObservableCollection<TSrc> source, Func<TSrc, TDst> create, Func<TSrc, TDst, TDst> update)
      : base(new BulkObservableCollection<TDst>()) {
      _source = source;
      _create = create;
      _update = update;
      _source.CollectionChangedBulk += Source_CollectionChangedBulk;
      Refresh();
    }

    ///<summary>The collection transformed</summary>
    internal IBulkObservableCollection<TSrc> Source {
      get {
        return _source;
      }
    }

    ///<summary>Adds an item that comes from no source item</summary>
    internal override void AddItem(TDst item) {
      _added.Add(item);
      Follow();
    }

    ///<summary>Removes an item added to the copy; false for the items made from the source</summary>
    internal override bool RemoveItem(TDst item) {
      if (!_added.Remove(item)) {
        return false;
      }
      Follow();
      return true;
    }

    private void Source_CollectionChangedBulk(object sender, NotifyCollectionChangedEventArgs e) {
      Refresh();
    }

    ///<summary>Makes or updates the item of each source item, then brings the copy up to date</summary>
    private void Refresh() {
      EqualityComparer<TSrc> comparer = EqualityComparer<TSrc>.Default;
      List<KeyValuePair<TSrc, TDst>> previous = _made;
      List<KeyValuePair<TSrc, TDst>> made = new List<KeyValuePair<TSrc, TDst>>();
      foreach (TSrc sourceItem in _source) {
        int index = previous.FindIndex(pair => comparer.Equals(pair.Key, sourceItem));
        if (index >= 0) {
          made.Add(new KeyValuePair<TSrc, TDst>(sourceItem, _update(sourceItem, previous[index].Value)));
          previous.RemoveAt(index);
        } else {
          made.Add(new KeyValuePair<TSrc, TDst>(sourceItem, _create(sourceItem)));
        }
      }
      _made = made;
      Follow();
    }

    ///<summary>Makes the copy hold the items made from the source, then those added</summary>
    private void Follow() {
      Inner.Follow(_made.Select(pair => pair.Value).Concat(_added).ToList());
    }
  }
}
