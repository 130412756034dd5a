using System;
using System.Windows.Threading;

namespace TaxDeed.WPF.Utility
{
    public static class UIHelper
    {
        /// <summary>
        /// Runs the action once on the UI thread after the given number of milliseconds, so the
        /// screen can repaint first.
        /// </summary>
        public static void SetTimeout(int milliseconds, Action action)
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                action();
            };
            timer.Start();
        }
    }
}
