// The maker's work engine (MelreZoTechnology.Utilities.QueueWorkEngine), missing from the parts:
// written from frmMain, which queues jobs that must run one after another, off the UI thread, on
// as many workers as it names.
using System;
using DetectionTool2.ThreadPoolUnits;

namespace MelreZoTechnology.Utilities
{
    public class QueueWorkEngine
    {
        private readonly WorkQueue<Action> queue;

        public QueueWorkEngine(int workers)
        {
            queue = new WorkQueue<Action>(workers);
            queue.UserWork += (sender, e) => e.Item();
        }

        public void EnqueueItem(Action job)
        {
            queue.EnqueueItem(job);
        }
    }
}
