using System.Collections.Generic;

namespace CALVAVO.Common
{
  ///<summary>
  /// Values kept by key, at most a given number of them: adding to a full cache drops the entry
  /// added first.
  ///</summary>
  public class Cache<TKey, TValue>
  {
    ///<summary>The most entries kept</summary>
    private readonly int _Capacity;

    ///<summary>The entries</summary>
    private readonly Dictionary<TKey, TValue> _Entries = new Dictionary<TKey, TValue>();

    ///<summary>The keys in the order they were added</summary>
    private readonly Queue<TKey> _Order = new Queue<TKey>();

    ///<summary>Constructor with the most entries to keep</summary>
    public Cache(int capacity) {
      _Capacity = capacity;
    }

    ///<summary>Returns the value kept for the key</summary>
    public TValue this[TKey key] {
      get {
        return _Entries[key];
      }
    }

    ///<summary>True when a value is kept for the key</summary>
    public bool ContainsKey(TKey key) {
      return _Entries.ContainsKey(key);
    }

    ///<summary>Keeps the value for a key not yet kept, dropping the oldest entry when full</summary>
    public void Add(TKey key, TValue value) {
      if (_Entries.Count >= _Capacity) {
        _Entries.Remove(_Order.Dequeue());
      }
      _Entries.Add(key, value);
      _Order.Enqueue(key);
    }

    ///<summary>Drops all entries</summary>
    public void Clear() {
      _Entries.Clear();
      _Order.Clear();
    }
  }
}
