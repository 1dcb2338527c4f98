using System;

namespace CALVAVO.Common.Collections
{
  ///<summary>
  /// A live copy that shows the source's items as another type. Add and Remove act on the source,
  /// with the items turned back to the source's type.
  ///</summary>
  public class CastBulkObservableCollection<TFrom, TTo> : TransformBulkObservableCollection<TFrom, TTo>
  {
    ///<summary>Turns an item back to the source's type</summary>
    private readonly Func<TTo, TFrom> _back;

    ///<summary>Constructor over the source and the conversions both ways</summary>
    internal CastBulkObservableCollection(IBulkObservableCollection<TFrom> source, Func<TFrom, TTo> to, Func<TTo, TFrom> back)
      : base(source, to, (from, item) => item) {
      _back = back;
    }

    internal override void AddItem(TTo item) {
      Source.Add(_back(item));
    }

    internal override bool RemoveItem(TTo item) {
      return Source.Remove(_back(item));
    }
  }
}
