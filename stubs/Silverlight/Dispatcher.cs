// Plain stand-in for the Silverlight runtime API: System.Windows.Threading.Dispatcher, a queue that
// the host runs between frames.
using System.Collections.Generic;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        readonly Queue<Action> m_queue = new Queue<Action>();

        internal Dispatcher()
        {
        }

        public void BeginInvoke(Action a)
        {
            m_queue.Enqueue(a);
        }

        /// <summary>
        /// The host's: runs what was queued before this call, in order. What the calls queue waits
        /// for the next run; if one throws, the exception goes to the caller and the rest wait too.
        /// </summary>
        public void RunQueued()
        {
            for (int n = m_queue.Count; n > 0 && m_queue.Count > 0; n--)
            {
                m_queue.Dequeue()();
            }
        }

        internal void Clear()
        {
            m_queue.Clear();
        }
    }
}
