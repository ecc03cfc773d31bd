// Stand-in for Silverlight's System.Windows.Threading: one dispatcher runs queued work, timers on
// the wall clock and a frame at the host's MaxFrameRate, on the thread that runs it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly Queue<Action> _work = new Queue<Action>();
        private readonly List<DispatcherTimer> _timers = new List<DispatcherTimer>();
        private DateTime _nextFrame;

        internal event EventHandler Rendering;

        /// <summary>
        /// BeginInvoke returns nothing in this stub, unlike Silverlight, where it returns a
        /// DispatcherOperation for the queued call.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            lock (this._work)
                this._work.Enqueue(a);
        }

        internal void Add(DispatcherTimer timer)
        {
            this._timers.Remove(timer);
            this._timers.Add(timer);
        }

        internal void Remove(DispatcherTimer timer)
        {
            this._timers.Remove(timer);
        }

        /// <summary>
        /// Runs the dispatcher for the given time. An exception that escapes a handler goes to
        /// Application.UnhandledException and, when nobody handles it, ends the run.
        /// </summary>
        internal void Run(TimeSpan time)
        {
            var end = DateTime.Now + time;
            while (true)
            {
                Action work;
                while ((work = this.Next()) != null)
                    Guard(work);

                var now = DateTime.Now;
                foreach (var timer in this._timers.Where(t => t.Due <= now).ToList())
                {
                    if (!timer.IsEnabled)
                        continue;
                    timer.Due = now + timer.Interval;
                    Guard(timer.RaiseTick);
                }

                now = DateTime.Now;
                if (now >= this._nextFrame)
                {
                    var app = Application.Current;
                    this._nextFrame = now + TimeSpan.FromSeconds(1d / (app != null ? app.Host.Settings.MaxFrameRate : 60));
                    if (this.Rendering != null)
                        Guard(() => this.Rendering(null, EventArgs.Empty));
                }

                if (DateTime.Now >= end)
                    return;
                var next = this._timers.Select(t => t.Due).Concat(new[] { this._nextFrame, end }).Min() - DateTime.Now;
                if (next > TimeSpan.Zero && this._work.Count == 0)
                    Thread.Sleep(next);
            }
        }

        private Action Next()
        {
            lock (this._work)
                return this._work.Count > 0 ? this._work.Dequeue() : null;
        }

        private static void Guard(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                var e = new ApplicationUnhandledExceptionEventArgs(ex, false);
                if (Application.Current != null)
                    Application.Current.RaiseUnhandledException(e);
                if (!e.Handled)
                    throw;
            }
        }
    }

    public class DispatcherTimer
    {
        private Dispatcher _dispatcher;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }

        internal DateTime Due { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            this._dispatcher = Deployment.Current.Dispatcher;
            this.Due = DateTime.Now + this.Interval;
            this.IsEnabled = true;
            this._dispatcher.Add(this);
        }

        public void Stop()
        {
            this.IsEnabled = false;
            if (this._dispatcher != null)
                this._dispatcher.Remove(this);
        }

        internal void RaiseTick()
        {
            if (this.Tick != null)
                this.Tick(this, EventArgs.Empty);
        }
    }
}
