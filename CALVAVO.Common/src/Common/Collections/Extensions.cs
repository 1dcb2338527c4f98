using System;
using System.Collections.Generic;

namespace CALVAVO.Common.Collections
{
  ///<summary>Makes bulk observable collections and live copies of them</summary>
  public static class Extensions
  {
    ///<summary>Returns a new bulk observable collection holding the items</summary>
    public static BulkObservableCollection<T> CreateBulkObservable<T>(IEnumerable<T> items) {
      return new BulkObservableCollection<T>(items);
    }

    ///<summary>
    /// Returns a live copy of the items that pass the filter. An item is checked again when it
    /// raises PropertyChanged. Add and Remove on the copy act on the source.
    ///</summary>
    public static IBulkObservableCollection<T> CreateFilteredCopy<T>(this IBulkObservableCollection<T> source, Func<T, bool> predicate) {
      return new FilteredBulkObservableCollection<T>(source, predicate);
    }

    ///<summary>
    /// Returns a live copy holding an item made by create from each source item; update gives the
    /// item again for the kept source items each time the source changes.
    ///</summary>
    public static IBulkObservableCollection<TDst> CreateTransform<TSrc, TDst>(this IBulkObservableCollection<TSrc> source, Func<TSrc, TDst> create, Func<TSrc, TDst, TDst> update) {
      return new TransformBulkObservableCollection<TSrc, TDst>(source, create, update);
    }

    ///<summary>Returns a live copy of the items seen as another type, converted both ways</summary>
    public static CastBulkObservableCollection<TFrom, TTo> CreateCastFromTo<TFrom, TTo>(this IBulkObservableCollection<TFrom> source, Func<TFrom, TTo> to, Func<TTo, TFrom> back) {
      return new CastBulkObservableCollection<TFrom, TTo>(source, to, back);
    }
  }
}
