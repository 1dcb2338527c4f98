namespace CALVAVO.ViewModel.Text
{
  using System.Collections.Generic;
  using System.Linq;

  using CALVAVO.Common.WeakEvents;
  using CALVAVO.Model.Element;
  using CALVAVO.ViewModel.Messages;

  /// <summary>
  /// provides a <see cref="TextVM"/> representation of a string containing all safety outputs in the project
  /// that are controlled by an element
  /// </summary>
  /// <seealso cref="T:CALVAVO.ViewModel.TextVM"/>
  public class AffectedSafetyOutputsListVM : MutableTextVM
  {
    private readonly Base _safetyInput;

    private SafetyOutput[] _outputsControlled;

    private readonly List<Scope> _scopes = new List<Scope>();

    /// <summary>
    /// Initializes a new instance of the <see cref="AffectedSafetyOutputsListVM"/> class.
    /// </summary>
    /// <param name="safetyInput">The safety input</param>
    public AffectedSafetyOutputsListVM(Base safetyInput)
    {
      this._safetyInput = safetyInput;

      this.MessengerInstance.Register<ConnectionsChangedMessage>(this, this.ConnectionsChangedHandler);
      this.Refresh(false);
    }

    private void ConnectionsChangedHandler(ConnectionsChangedMessage message)
    {
      this.Refresh(false);
    }

    private void Refresh(bool isPropertyChanged)
    {
      // Distinct and sorting by full name make the result order-stable, so the sequence comparison
      // below only detects real changes.
      var outputsControlled = this._safetyInput.Properties.OutputNodePrimary.SafetyOutputsControlled().Distinct().OrderBy(so => so.FullName).ToArray();

      // Skips the rebuild when the controlled set is unchanged, unless an output itself changed,
      // since its name may have changed while the set did not.
      if (this._outputsControlled != null && this._outputsControlled.SequenceEqual(outputsControlled) && !isPropertyChanged)
      {
        return;
      }
      this._outputsControlled = outputsControlled;
      var texts = this._outputsControlled.Select(so => new StringTextVM(so.FullName));
      this.Text = new ConcatTextVM(texts, new StringTextVM(", "));

      // Old output subscriptions are dropped and rebuilt so that only the currently controlled
      // outputs can trigger a refresh.
      foreach (var scope in this._scopes)
      {
        scope.Dispose();
      }
      this._scopes.Clear();
      foreach (var output in this._outputsControlled)
      {
        var eh = Base.UpdatedEventInfo.WeakSubscribe(output, this, (t, s, e) => t.output_Updated(s, e));
        this._scopes.Add(eh);
      }
    }

    private void output_Updated(object sender, System.EventArgs e)
    {
      // Forces a rebuild because the output set is the same but its displayed name may differ.
      this.Refresh(true);
    }
  }
}
