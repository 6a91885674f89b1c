/*
 * Queue subclass adding EnqueueSafe, DequeueSafe and GetCount, each locked on the instance through
 * MethodImplOptions.Synchronized; the inherited Enqueue, Dequeue and Count stay unlocked.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TorlaNex.RocketBoy.Utilities
{
    public class ThreadSafeQueue<T> : Queue<T>
    {
        public ThreadSafeQueue()
        {

        }

        public int CountSafe { get { return GetCount(); } }

        /// <summary>
        /// Throws InvalidOperationException on an empty queue; reading CountSafe and then calling
        /// this takes the lock twice, so another thread can empty the queue in between.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public T DequeueSafe()
        {
            return base.Dequeue();
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void EnqueueSafe(T item)
        {
            base.Enqueue(item);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int GetCount()
        {
            return Count;
        }
    }
}
