using System;

namespace CALVAVO.Common.WeakEvents
{
  ///<summary>Describes an EventHandler event of TSource so that it can be subscribed to weakly</summary>
  public class WeakEventInfo<TSource> where TSource : class
  {
    ///<summary>Adds a handler to the event of a source</summary>
    private readonly Action<TSource, EventHandler> _add;

    ///<summary>Removes a handler from the event of a source</summary>
    private readonly Action<TSource, EventHandler> _remove;

    ///<summary>Constructor with what adds a handler to the event and what removes it</summary>
    public WeakEventInfo(Action<TSource, EventHandler> add, Action<TSource, EventHandler> remove) {
      _add = add;
      _remove = remove;
    }

    ///<summary>
    /// Subscribes to the source's event for the target, held weakly: the handler gets the target,
    /// the sender and the event arguments. It stops when the Scope is disposed, or at the first
    /// event after the target is collected.
    ///</summary>
    public Scope WeakSubscribe<TTarget>(TSource source, TTarget target, Action<TTarget, object, EventArgs> handler) where TTarget : class {
      WeakSubscription<TTarget, EventArgs> subscription = new WeakSubscription<TTarget, EventArgs>(target, handler);
      EventHandler eventHandler = subscription.OnEvent;
      _add(source, eventHandler);
      subscription.Scope = new Scope(() => _remove(source, eventHandler));
      return subscription.Scope;
    }
  }
}
