using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace CALVAVO.Common.Collections
{
  ///<summary>
  /// A live copy of the source's items that pass a filter, in the source's order. It follows the
  /// source's changes, and checks an item again when the item raises PropertyChanged. Add and
  /// Remove act on the source.
  ///</summary>
  internal sealed class FilteredBulkObservableCollection<T> : ReadOnlyBulkObservableCollection<T>
  {
    ///<summary>The collection filtered</summary>
    private readonly IBulkObservableCollection<T> _source;

    ///<summary>True for the items to keep</summary>
    private readonly Func<T, bool> _predicate;

    ///<summary>The source's items whose PropertyChanged is listened to</summary>
    private List<INotifyPropertyChanged> _watched = new List<INotifyPropertyChanged>();

    ///<summary>Constructor over the source and the filter</summary>
    internal FilteredBulkObservableCollection(IBulkObservableCollection<T> source, Func<T, bool> predicate)
      : base(new BulkObservableCollection<T>()) {
      _source = source;
      _predicate = predicate;
      _source.CollectionChangedBulk += Source_CollectionChangedBulk;
      Watch();
      Refresh();
    }

    internal override void AddItem(T item) {
      _source.Add(item);
    }

    internal override bool RemoveItem(T item) {
      return _source.Remove(item);
    }

    private void Source_CollectionChangedBulk(object sender, NotifyCollectionChangedEventArgs e) {
      Watch();
      Refresh();
    }

    private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      Refresh();
    }

    ///<summary>Listens to PropertyChanged of the source's items, and of those only</summary>
    private void Watch() {
      foreach (INotifyPropertyChanged item in _watched) {
        item.PropertyChanged -= Item_PropertyChanged;
      }
      _watched = _source.OfType<INotifyPropertyChanged>().ToList();
      foreach (INotifyPropertyChanged item in _watched) {
        item.PropertyChanged += Item_PropertyChanged;
      }
    }

    ///<summary>Brings the copy up to date with the source</summary>
    private void Refresh() {
      Inner.Follow(_source.Where(_predicate).ToList());
    }
  }
}
