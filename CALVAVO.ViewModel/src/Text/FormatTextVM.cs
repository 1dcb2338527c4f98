namespace CALVAVO.ViewModel.Text
{
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;

  /// <summary>
  /// A view model for a text made by filling a format text with argument texts, as string.Format
  /// does: a format "Page {0}" with the argument "3" gives "Page 3".
  /// </summary>
  /// <seealso cref="T:CALVAVO.ViewModel.TextVM"/>
  public class FormatTextVM : TextVM
  {
    private readonly TextVM _format;

    private readonly TextVM[] _args;

    /// <summary>
    /// Initializes a new instance of the <see cref="FormatTextVM"/> class.
    /// </summary>
    /// <param name="format">The format text, with {0}, {1}... where the arguments go.</param>
    /// <param name="args">The argument texts, in the order of their placeholders.</param>
    public FormatTextVM(TextVM format, params TextVM[] args)
    {
      this._format = format;
      // Copies the arguments, so a later change to the caller's array does not change this text.
      this._args = (args ?? new TextVM[0]).ToArray();
    }

    /// <summary>
    /// Gets the format text.
    /// </summary>
    public TextVM Format => this._format;

    /// <summary>
    /// Gets the argument texts, in placeholder order.
    /// </summary>
    public IEnumerable<TextVM> Args => this._args.AsEnumerable();

    /// <inheritdoc />
    public override string Translate(CultureInfo culture)
    {
      // The format and every argument are translated into the same culture; a null argument
      // fills its placeholder with nothing.
      var args = this._args.Select(a => (object)a?.Translate(culture)).ToArray();
      return string.Format(this._format.Translate(culture), args);
    }

    /// <summary>
    /// Implements the operator ==.
    /// </summary>
    /// <param name="a">A.</param>
    /// <param name="b">The b.</param>
    /// <returns>
    /// The result of the operator.
    /// </returns>
    public static bool operator ==(FormatTextVM a, FormatTextVM b)
    {
      if (ReferenceEquals(a, b)) return true;
      if (a is null) return false;
      if (b is null) return false;

      // Equal when the formats are equal and the arguments are equal one by one, so two labels
      // built from the same keys and values compare equal.
      return a._format == b._format && a._args.SequenceEqual(b._args);
    }

    /// <summary>
    /// Implements the operator !=.
    /// </summary>
    /// <param name="a">A.</param>
    /// <param name="b">The b.</param>
    /// <returns>
    /// The result of the operator.
    /// </returns>
    public static bool operator !=(FormatTextVM a, FormatTextVM b)
    {
      return !(a == b);
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (!(obj is FormatTextVM other)) return false;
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
        hash = hash * 23 + (this._format?.GetHashCode() ?? 0);
        foreach (var a in this._args)
        {
          hash = hash * 23 + (a?.GetHashCode() ?? 0);
        }
        return hash;
      }
    }
  }
}
