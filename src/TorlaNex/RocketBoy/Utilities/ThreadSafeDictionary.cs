/*
 * Dictionary subclass whose Add, Remove, ContainsKey, TryGetValue and GetCount lock on the
 * instance through MethodImplOptions.Synchronized, so these calls from different threads run one
 * at a time. The methods hide rather than override the base ones, so only calls made through a
 * ThreadSafeDictionary-typed reference take the lock; the indexer, enumeration and other inherited
 * members do not.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TorlaNex.RocketBoy.Utilities
{
    public class ThreadSafeDictionary<T, T2> : Dictionary<T, T2>
    {
        public ThreadSafeDictionary()
        {

        }

        public int CountSafe { get { return GetCount(); } }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public new void Add(T key, T2 value)
        {
            base.Add(key, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public new void Remove(T key)
        {
            base.Remove(key);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public new bool ContainsKey(T key)
        {
            return base.ContainsKey(key);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public new bool TryGetValue(T key, out T2 value)
        {
            return base.TryGetValue(key, out value);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public int GetCount()
        {
            return base.Count;
        }
    }
}
