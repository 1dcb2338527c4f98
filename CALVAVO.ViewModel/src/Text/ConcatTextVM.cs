namespace CALVAVO.ViewModel.Text
{
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Text;

  /// <summary>
  /// A view model representing the concatenation of text view models
  /// </summary>
  public class ConcatTextVM : TextVM
  {
    private readonly TextVM[] _items;

    private readonly TextVM _separator;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConcatTextVM"/> class.
    /// </summary>
    /// <param name="items">The text items to concat, in the order to concat them.</param>
    /// <param name="separator">The separator to separate the text items.</param>
    public ConcatTextVM(IEnumerable<TextVM> items, TextVM separator)
    {
      // Copies the items into an array, so later changes to the source sequence do not affect this
      // text and it is enumerated only once.
      this._items = items.ToArray();
      this._separator = separator;
    }

    /// <inheritdoc />
    public override string Translate(CultureInfo culture)
    {
      var sb = new StringBuilder();
      for (var i = 0; i < this._items.Length; i++)
      {
        // The separator goes only between items, so three items give "a, b, c"; no items give an
        // empty string and a null separator joins items directly.
        if (i > 0 && this._separator != null)
        {
          sb.Append(this._separator.Translate(culture));
        }
        // Each item is translated on every call, so the result follows the requested culture.
        sb.Append(this._items[i].Translate(culture));
      }
      return sb.ToString();
    }

    /// <summary>
    /// Gets the items.
    /// </summary>
    /// <value>
    /// The items.
    /// </value>
    public IEnumerable<TextVM> Items => this._items.AsEnumerable();

    /// <summary>
    /// Implements the operator ==.
    /// </summary>
    /// <param name="a">A.</param>
    /// <param name="b">The b.</param>
    /// <returns>
    /// The result of the operator.
    /// </returns>
    public static bool operator ==(ConcatTextVM a, ConcatTextVM b)
    {
      if (ReferenceEquals(a, b)) return true;
      if (a is null) return false;
      if (b is null) return false;

      // The separator comparison uses TextVM's equality operator, and the item comparison uses
      // each item's Equals, so equal nested key or concat texts compare equal.
      return a._separator == b._separator && a._items.SequenceEqual(b._items);
    }

    /// <summary>
    /// Implements the operator !=.
    /// </summary>
    /// <param name="a">A.</param>
    /// <param name="b">The b.</param>
    /// <returns>
    /// The result of the operator.
    /// </returns>
    public static bool operator !=(ConcatTextVM a, ConcatTextVM b)
    {
      return !(a == b);
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (!(obj is ConcatTextVM other)) return false;
      // An exact type match is required, so derived types are never equal to this type.
      if (this.GetType() != other.GetType()) return false;
      return this == other;
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 8845;
        // Combines the separator and every item in order, so the same items in a different order
        // usually hash differently, matching order-sensitive equality; null parts add 0.
        hash = hash * 23 + (this._separator?.GetHashCode() ?? 0);
        foreach (var i in this._items)
        {
          hash = hash * 23 + (i?.GetHashCode() ?? 0);
        }
        return hash;
      }
    }
  }
}
