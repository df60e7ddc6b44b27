// The maker's work queue of DetectionTool2 (DetectionTool2.ThreadPoolUnits), missing from the
// parts: written from ThreadPoolLogger, which queues items and handles each in UserWork on pool
// threads, at most maxThreads at a time.
using System;
using System.Collections.Generic;
using System.Threading;

namespace DetectionTool2.ThreadPoolUnits
{
    public class WorkQueue<T>
    {
        public class EnqueueEventArgs : EventArgs
        {
            public EnqueueEventArgs(T item)
            {
                Item = item;
            }

            public T Item { get; private set; }
        }

        private readonly Queue<T> items = new Queue<T>();

        private readonly int maxThreads;

        private int running;

        public event EventHandler<EnqueueEventArgs> UserWork;

        public WorkQueue(int maxThreads)
        {
            this.maxThreads = maxThreads;
        }

        public void EnqueueItem(T item)
        {
            lock (items)
            {
                items.Enqueue(item);
                if (running >= maxThreads)
                {
                    return;
                }
                running++;
            }
            ThreadPool.QueueUserWorkItem(Work);
        }

        public bool IsEmpty()
        {
            lock (items)
            {
                return items.Count == 0;
            }
        }

        private void Work(object state)
        {
            while (true)
            {
                T item;
                lock (items)
                {
                    if (items.Count == 0)
                    {
                        running--;
                        return;
                    }
                    item = items.Dequeue();
                }
                UserWork?.Invoke(this, new EnqueueEventArgs(item));
            }
        }
    }
}
