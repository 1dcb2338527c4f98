using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace CALVAVO.Common.Collections
{
  ///<summary>
  /// An ObservableCollection that also raises CollectionChangedBulk once per change. AddRange and
  /// CopyFrom change many items at once: CollectionChanged then reports a Reset, and
  /// CollectionChangedBulk all the items added and removed.
  ///</summary>
  public class BulkObservableCollection<T> : ObservableCollection<T>, IBulkObservableCollection<T>
  {
    ///<summary>Items added while a batch runs, else null</summary>
    private List<T> _batchNew;

    ///<summary>Items removed while a batch runs, else null</summary>
    private List<T> _batchOld;

    ///<summary>The read-only view, made on first use</summary>
    private ReadOnlyBulkObservableCollection<T> _readOnly;

    ///<summary>Constructor of an empty collection</summary>
    public BulkObservableCollection() {
    }

    ///<summary>Constructor with the given items</summary>
    public BulkObservableCollection(IEnumerable<T> items)
      : base(items) {
    }

    ///<summary>Raised once for each change, with all the items it added and removed</summary>
    public event NotifyCollectionChangedEventHandler CollectionChangedBulk;

    ///<summary>Adds the items as one change</summary>
    public void AddRange(IEnumerable<T> items) {
      CheckReentrancy();
      List<T> added = new List<T>(items);
      if (added.Count == 0) {
        return;
      }
      foreach (T item in added) {
        Items.Add(item);
      }
      RaiseReset();
      Changed(added, null);
    }

    ///<summary>Replaces the contents with the items, as one change</summary>
    public void CopyFrom(IEnumerable<T> items) {
      CheckReentrancy();
      List<T> removed = new List<T>(Items);
      List<T> added = new List<T>(items);
      Items.Clear();
      foreach (T item in added) {
        Items.Add(item);
      }
      RaiseReset();
      Changed(added, removed);
    }

    ///<summary>Returns a read-only view that follows this collection</summary>
    public ReadOnlyBulkObservableCollection<T> AsReadOnly() {
      if (_readOnly == null) {
        _readOnly = new ReadOnlyBulkObservableCollection<T>(this);
      }
      return _readOnly;
    }

    ///<summary>
    /// Makes this collection hold the wanted items in their order, moving, inserting and removing
    /// items one by one, and raises one bulk change for it all.
    ///</summary>
    internal void Follow(IList<T> wanted) {
      EqualityComparer<T> comparer = EqualityComparer<T>.Default;
      Batch(() => {
        for (int i = Count - 1; i >= 0; i--) {
          if (!wanted.Contains(this[i])) {
            RemoveAt(i);
          }
        }
        for (int i = 0; i < wanted.Count; i++) {
          if ((i < Count) && comparer.Equals(this[i], wanted[i])) {
            continue;
          }
          int found = -1;
          for (int j = i + 1; j < Count; j++) {
            if (comparer.Equals(this[j], wanted[i])) {
              found = j;
              break;
            }
          }
          if (found >= 0) {
            Move(found, i);
          } else {
            Insert(i, wanted[i]);
          }
        }
        while (Count > wanted.Count) {
          RemoveAt(Count - 1);
        }
      });
    }

    #region Overrides

    protected override void InsertItem(int index, T item) {
      base.InsertItem(index, item);
      Changed(new T[] { item }, null);
    }

    protected override void RemoveItem(int index) {
      T item = this[index];
      base.RemoveItem(index);
      Changed(null, new T[] { item });
    }

    protected override void SetItem(int index, T item) {
      T old = this[index];
      base.SetItem(index, item);
      Changed(new T[] { item }, new T[] { old });
    }

    protected override void ClearItems() {
      List<T> removed = new List<T>(Items);
      base.ClearItems();
      Changed(null, removed);
    }

    #endregion

    ///<summary>Raises the bulk change</summary>
    protected virtual void OnCollectionChangedBulk(NotifyCollectionChangedEventArgs e) {
      NotifyCollectionChangedEventHandler handler = CollectionChangedBulk;
      if (handler != null) {
        handler(this, e);
      }
    }

    ///<summary>Runs the changes and raises one bulk change for them all</summary>
    private void Batch(Action changes) {
      _batchNew = new List<T>();
      _batchOld = new List<T>();
      changes();
      List<T> added = _batchNew;
      List<T> removed = _batchOld;
      _batchNew = null;
      _batchOld = null;
      Changed(added, removed);
    }

    ///<summary>Raises the change events of a change to many items</summary>
    private void RaiseReset() {
      OnPropertyChanged(new PropertyChangedEventArgs("Count"));
      OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
      OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    ///<summary>Raises the bulk change, or keeps the items for it while a batch runs</summary>
    private void Changed(IList<T> added, IList<T> removed) {
      if (_batchNew != null) {
        if (added != null) {
          _batchNew.AddRange(added);
        }
        if (removed != null) {
          _batchOld.AddRange(removed);
        }
        return;
      }
      bool anyAdded = (added != null) && (added.Count > 0);
      bool anyRemoved = (removed != null) && (removed.Count > 0);
      if (anyAdded && anyRemoved) {
        OnCollectionChangedBulk(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, (IList)added, (IList)removed));
      } else if (anyAdded) {
        OnCollectionChangedBulk(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)added));
      } else if (anyRemoved) {
        OnCollectionChangedBulk(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)removed));
      }
    }
  }
}
