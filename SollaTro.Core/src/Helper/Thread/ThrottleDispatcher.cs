namespace SollaTro.Core.Helper.Thread
{

    /// <summary>
    /// A dispatcher that throttles calls and ensures that within the timeout
    /// period only the last operation is fired
    /// </summary>
    public class ThrottleDispatcher : ThrottleDispatcher<bool>
    {
        /// <summary>
        /// A throttler that ensures that events fire only within an interval.
        /// </summary>
        /// <param name="interval">The throttle Interval</param>
        /// <param name="intervalFromStart">Determines whether the Interval is measured
        ///            from the first or last operation request.</param>
        /// <param name="resetIntervalOnException">Determines whether interval is reset if an exception occurs in which case
        /// the action is never invoked. Use this flag if you are performing Invokes
        /// outside of a synchronous method.
        /// </param>
        public ThrottleDispatcher(int interval,
                                  bool intervalFromStart = false,
                                  bool resetIntervalOnException = false  )
            : base(interval, intervalFromStart, resetIntervalOnException)
        {
        }

        /// <summary>
        /// Throttles an operation that returns no value. This
        /// method always returns true when executed, as the actual result
        /// otherwise would never be returned
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public Task ThrottleAsync(Func<Task> action)
        {
            return base.ThrottleAsync(() =>
            {
                // Wait blocks the thread running the throttled delegate until the async action
                // ends. A failure surfaces there wrapped in an AggregateException.
                action().Wait();
                // The true value only satisfies the bool base type. Callers see just a Task.
                return Task.FromResult(true);
            });
        }

        /// <summary>
        /// Throttles a synchronous action.
        /// </summary>
        /// <param name="action"></param>
        public void Throttle(Action action)
        {
            // Task.Run moves the action onto a thread-pool thread instead of the caller's thread.
            Func<Task<bool>> func = () => Task.Run(() =>
                {
                    action();
                    return true;
                });
            // The task is discarded, so Throttle returns at once and never waits for the action or
            // observes its outcome.
            _ = this.ThrottleAsync(func);
        }
    }
}
