using System.Threading;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.TimeDelay
{
    /// <summary>
    /// Wait between retries of a database call: the wait grows with the attempt number.
    /// </summary>
    public static class TimeDelay
    {
        public static int DefaultNumberofRetries { get; set; } = 5;

        /// <summary>Milliseconds per attempt; attempt n waits n times this.</summary>
        private const int DelayMilliseconds = 100;

        public static void ProcessTimeDelay(int attemptNumber)
        {
            Thread.Sleep(DelayMilliseconds * attemptNumber);
        }
    }
}
