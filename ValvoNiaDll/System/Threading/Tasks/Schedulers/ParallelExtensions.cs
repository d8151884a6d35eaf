/*
 * Adds StartNewSta overloads to TaskFactory that queue an action or a function on
 * StaTaskScheduler.Default, with or without a cancellation token. Each overload passes
 * TaskCreationOptions.None and, when no token is given, CancellationToken.None, so the factory's
 * own default options, token and scheduler are not used. SsUtils uses the action overload for its
 * first-run request.
 */
namespace System.Threading.Tasks.Schedulers
{
    public static class ParallelExtensions
    {
        public static Task StartNewSta(this TaskFactory factory, Action action)
        {
            return factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, StaTaskScheduler.Default);
        }

        /// <summary>
        /// A token that is cancelled before the task starts keeps the action from running and
        /// leaves the task Canceled.
        /// </summary>
        public static Task StartNewSta(this TaskFactory factory, Action action, CancellationToken ct)
        {
            return factory.StartNew(action, ct, TaskCreationOptions.None, StaTaskScheduler.Default);
        }

        public static Task<TResult> StartNewSta<TResult>(this TaskFactory factory, Func<TResult> action)
        {
            return factory.StartNew<TResult>(action, CancellationToken.None, TaskCreationOptions.None, StaTaskScheduler.Default);
        }

        public static Task<TResult> StartNewSta<TResult>(this TaskFactory factory, Func<TResult> action, CancellationToken ct)
        {
            return factory.StartNew<TResult>(action, ct, TaskCreationOptions.None, StaTaskScheduler.Default);
        }
    }
}
