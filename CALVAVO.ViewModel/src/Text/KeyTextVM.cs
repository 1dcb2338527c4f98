namespace CALVAVO.ViewModel.Text
{
  using System.Diagnostics;
  using System.Globalization;

  using CALVAVO.Language;

  /// <summary>
  /// view model for a text with a key fromm the translation source.
  /// </summary>
  /// <seealso cref="T:CALVAVO.ViewModel.TextVM"/>
  [DebuggerDisplay("KeyText({TextKey})")]
  public class KeyTextVM : TextVM
  {
    private readonly TextKey _textKey;

    /// <summary>
    /// Initializes a new instance of the <see cref="KeyTextVM"/> class.
    /// </summary>
    /// <param name="textKey">The text key.</param>
    public KeyTextVM(TextKey textKey)
    {
      this._textKey = textKey;
    }

    /// <summary>
    /// Gets the text key.
    /// </summary>
    /// <value>
    /// The whole text key.
    /// </value>
    public TextKey TextKey => this._textKey;

    /// <inheritdoc />
    public override string Translate(CultureInfo culture)
    {
      return Translations.Current[culture][this._textKey];
    }

    /// <inheritdoc />
    public override string ToString()
    {
      return $"{base.ToString()}({this.TextKey})";
    }

    /// <summary>
    /// Implements the operator ==.
    /// </summary>
    /// <param name="a">A.</param>
    /// <param name="b">The b.</param>
    /// <returns>
    /// The result of the operator.
    /// </returns>
    public static bool operator ==(KeyTextVM a, KeyTextVM b)
    {
      if (ReferenceEquals(a, b)) return true;
      if (a is null) return false;
      if (b is null) return false;

      // Two instances are equal only when their keys are equal, so separate objects for the same
      // key count as the same text.
      return a.TextKey == b.TextKey;
    }

    /// <summary>
    /// Implements the operator !=.
    /// </summary>
    /// <param name="a">A.</param>
    /// <param name="b">The b.</param>
    /// <returns>
    /// The result of the operator.
    /// </returns>
    public static bool operator !=(KeyTextVM a, KeyTextVM b)
    {
      return !(a == b);
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (!(obj is KeyTextVM other)) return false;
      // An exact type match is required, so a derived type never equals a plain KeyTextVM even
      // with the same key.
      if (this.GetType() != other.GetType()) return false;
      return this == other;
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      unchecked
      {
        // Hashes only the key, matching equality; unchecked lets the multiplication wrap instead
        // of throwing on overflow.
        return 8845 * 23 + this.TextKey.GetHashCode();
      }
    }
  }
}
