using System;
using System.ComponentModel;

namespace CALVAVO.Common.WeakEvents
{
  ///<summary>Weak subscriptions to common events</summary>
  public static class WeakEventExtensions
  {
    ///<summary>
    /// Subscribes to the source's PropertyChanged for the target, held weakly: the handler gets the
    /// target, the sender and the event arguments. It stops when the Scope is disposed, or at the
    /// first event after the target is collected.
    ///</summary>
    public static Scope PropertyChangedWeakSubscribe<TTarget>(this INotifyPropertyChanged source, TTarget target, Action<TTarget, object, PropertyChangedEventArgs> handler) where TTarget : class {
      WeakSubscription<TTarget, PropertyChangedEventArgs> subscription = new WeakSubscription<TTarget, PropertyChangedEventArgs>(target, handler);
      PropertyChangedEventHandler eventHandler = subscription.OnEvent;
      source.PropertyChanged += eventHandler;
      subscription.Scope = new Scope(() => source.PropertyChanged -= eventHandler);
      return subscription.Scope;
    }
  }
}
