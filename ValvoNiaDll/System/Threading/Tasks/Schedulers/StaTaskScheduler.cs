/*
 * Queues tasks in a blocking collection that one background STA thread drains, so tasks run one at
 * a time in queue order. Default is created lazily, so its thread starts on first use; each other
 * instance starts its own thread.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace System.Threading.Tasks.Schedulers
{
    /// <summary>
    /// Runs its tasks, one after another, on a background thread in a single-threaded apartment.
    /// </summary>
    public sealed class StaTaskScheduler : TaskScheduler
    {
        private static readonly Lazy<StaTaskScheduler> _default = new Lazy<StaTaskScheduler>(() => new StaTaskScheduler());
        private readonly BlockingCollection<Task> _tasks = new BlockingCollection<Task>();

        public StaTaskScheduler()
        {
            var thread = new Thread(() =>
            {
                // GetConsumingEnumerable blocks while the queue is empty. Nothing here completes
                // adding, so the loop lasts as long as the process, and IsBackground keeps the
                // thread from holding the process open.
                foreach (Task task in _tasks.GetConsumingEnumerable())
                    TryExecuteTask(task);
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static new StaTaskScheduler Default
        {
            get { return _default.Value; }
        }

        protected override void QueueTask(Task task)
        {
            _tasks.Add(task);
        }

        /// <summary>
        /// Returning false keeps every task off the calling thread, so even a task that is waited
        /// on runs on the STA thread.
        /// </summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return _tasks.ToArray();
        }
    }
}
