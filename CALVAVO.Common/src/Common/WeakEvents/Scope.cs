using System;

namespace CALVAVO.Common.WeakEvents
{
  ///<summary>A weak subscription: disposing it unsubscribes</summary>
  public sealed class Scope : IDisposable
  {
    ///<summary>Unsubscribes; null once done</summary>
    private Action _unsubscribe;

    ///<summary>Constructor with what unsubscribes</summary>
    internal Scope(Action unsubscribe) {
      _unsubscribe = unsubscribe;
    }

    ///<summary>Unsubscribes, the first time only</summary>
    public void Dispose() {
      Action unsubscribe = _unsubscribe;
      _unsubscribe = null;
      if (unsubscribe != null) {
        unsubscribe();
      }
    }
  }
}
