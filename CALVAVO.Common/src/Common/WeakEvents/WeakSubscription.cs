using System;

namespace CALVAVO.Common.WeakEvents
{
  ///<summary>
  /// The handler a weak subscription puts on the event. It holds the target weakly, passes each
  /// event on to it while it lives, and unsubscribes at the first event after it is collected.
  ///</summary>
  internal sealed class WeakSubscription<TTarget, TArgs> where TTarget : class
  {
    ///<summary>The target, held weakly</summary>
    private readonly WeakReference<TTarget> _target;

    ///<summary>Called with the target, the sender and the event arguments</summary>
    private readonly Action<TTarget, object, TArgs> _handler;

    ///<summary>Constructor with the target and the handler</summary>
    internal WeakSubscription(TTarget target, Action<TTarget, object, TArgs> handler) {
      _target = new WeakReference<TTarget>(target);
      _handler = handler;
    }

    ///<summary>Takes the handler off the event; set by the subscriber</summary>
    internal Scope Scope { get; set; }

    ///<summary>Passes the event on to the target, or unsubscribes once the target is gone</summary>
    internal void OnEvent(object sender, TArgs e) {
      TTarget target;
      if (_target.TryGetTarget(out target)) {
        _handler(target, sender, e);
      } else {
        Scope.Dispose();
      }
    }
  }
}
