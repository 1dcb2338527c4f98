namespace CALVAVO.ViewModel.Text
{
  using System.Collections.Generic;
  using System.Linq;

  using CALVAVO.Common.WeakEvents;
  using CALVAVO.Model.Element;

  using static System.String;

  /// <summary>
  /// A view model providing a <see cref="TextVM"/> representation of a string containing all the terminals connected
  /// to an element.
  /// </summary>
  /// <seealso cref="T:CALVAVO.ViewModel.TextVM"/>
  public class DirectConnectionsListVM : MutableTextVM
  {
    private readonly Base _element;

    private readonly List<Scope> _childHandlers = new List<Scope>();

    /// <summary>
    /// Initializes a new instance of the <see cref="DirectConnectionsListVM"/> class.
    /// </summary>
    /// <param name="element">The element to get the connections from.</param>
    public DirectConnectionsListVM(Base element)
    {
      this._element = element;
      Base.UpdatedEventInfo.WeakSubscribe(element, this, (t, s, e) => t.element_Updated(s, e));
      // Called once with null arguments to build the first text and child subscriptions before any
      // event fires.
      this.element_Updated(null, null);
    }

    private void element_Updated(object sender, System.EventArgs e)
    {
      // Drops the subscriptions to the previous child elements first, so an element that is no
      // longer connected stops triggering refreshes and repeated updates never stack handlers.
      this._childHandlers.ForEach(s => s.Dispose());
      this._childHandlers.Clear();
      // ToArray takes a snapshot of the connected elements before subscribing; a child element's
      // update re-runs this whole method, which re-subscribes and rebuilds the text.
      foreach (var childElement in this._element.Properties.OutputNodePrimary.Destinations.Select(o => o.Owner.Parent).ToArray())
      {
        var eh = Base.UpdatedEventInfo.WeakSubscribe(childElement, this, (t, s, ee) => t.element_Updated(s, ee));
        _childHandlers.Add(eh);
      }
      this.RefreshName();
    }

    private void childEle_Updated(object sender, System.EventArgs e)
    {
      this.RefreshName();
    }

    private void RefreshName()
    {
      // With no destinations the text is empty; an element connected twice appears twice.
      var name = Join(", ", this._element.Properties.OutputNodePrimary.Destinations.Select(o => o.Owner.Parent.FullName).ToArray());
      this.Text = new StringTextVM(name);
    }
  }
}
