/*
 * Runs an async delegate only when no other run is in progress, using one static flag shared
 * across the whole app.
 */
using System;
using System.Threading.Tasks;

namespace SafetyProduct.Helpers
{
    public static class TaskExecuteHelper
    {
        private static bool _isBusy;

        public static async Task RunIsBusyTaskAsync(Func<Task> awaitableTask)
        {
            // A call made while busy returns at once, without running or queuing its delegate.
            if (_isBusy) return;

            _isBusy = true;

            try
            {
                await awaitableTask();
            }
            finally
            {
                _isBusy = false;
            }
        }
    }
}
