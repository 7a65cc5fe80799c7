// Stand-in for the Silverlight runtime: the System.Windows.Threading types that the plug-in calls.
// There is one dispatcher and one clock, which only the host advances (PluginHost.Advance).
using System.Collections.Generic;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        private sealed class Work
        {
            internal double Due;
            internal long Order;
            internal Action Action;
        }

        internal static readonly Dispatcher Main = new Dispatcher();
        private static readonly List<Work> queue = new List<Work>();
        private static long order;

        /// <summary>Milliseconds since the plug-in started, on the host's clock.</summary>
        internal static double Now { get; private set; }

        /// <summary>Runs the work on the next advance of the clock.</summary>
        public void BeginInvoke(Action a)
        {
            Schedule(0, a);
        }

        internal static void Schedule(double delayMillisecs, Action action)
        {
            queue.Add(new Work { Due = Now + delayMillisecs, Order = order++, Action = action });
        }

        /// <summary>Runs, in time order, the work that falls due within the next milliseconds.</summary>
        internal static void Advance(double millisecs)
        {
            double end = Now + millisecs;
            while (true)
            {
                Work next = null;
                foreach (Work work in queue)
                {
                    if (work.Due <= end && (next == null || work.Due < next.Due || (work.Due == next.Due && work.Order < next.Order)))
                        next = work;
                }
                if (next == null)
                    break;
                queue.Remove(next);
                Now = Math.Max(Now, next.Due);
                try
                {
                    next.Action();
                }
                catch (Exception ex)
                {
                    Application.ReportUnhandled(ex);
                }
            }
            Now = end;
        }

        internal static void Reset()
        {
            queue.Clear();
            Now = 0;
        }
    }

    public class DispatcherTimer
    {
        private long run;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            long thisRun = ++run;
            Dispatcher.Schedule(Interval.TotalMilliseconds, delegate { Fire(thisRun); });
        }

        public void Stop()
        {
            run++;
        }

        private void Fire(long thisRun)
        {
            if (thisRun != run)
                return;
            Dispatcher.Schedule(Interval.TotalMilliseconds, delegate { Fire(thisRun); });
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
