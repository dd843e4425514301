/*
 * Runs a Windows Forms timer that, on each tick, dispatches the selector to the target through the
 * application's event processing, passing the timer as the argument. A non-repeating timer
 * invalidates itself after its first tick; invalidate stops and disposes the underlying timer.
 */
using System;
using System.Windows.Forms;

namespace NextStep
{
    /// <summary>
    /// Summary description for NSTimer.
    /// </summary>
    public class NSTimer : NSObject
    {
        private NSTimeInterval _seconds;
        private NSObject _target;
        private SEL _selector;
        private NSObject _userInfo;
        private bool _repeats;


        private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

        public NSTimer(NSTimeInterval seconds, NSObject target, SEL aSelector, NSObject userInfo,
                            bool repeats)
        {
            _seconds = seconds;
            _target = target;
            _selector = aSelector;
            _userInfo = userInfo;
            _repeats = repeats;

            // Seconds become whole milliseconds by truncation, e.g. 1.5 gives 1500 and 0.0004
            // gives 0. Any result of zero or less falls back to 100 ms.
            int interval = (int)(seconds.winValue * 1000);
            if (interval <= 0)
                interval = 100;

            _timer.Tick += new System.EventHandler(this._timer_Tick);
            _timer.Interval = interval;
            _timer.Start();
        }

        public static NSTimer scheduledTimerWithTimeInterval(NSTimeInterval seconds, NSObject target, SEL aSelector, NSObject userInfo,
                                bool repeats)
        {
            return new NSTimer(seconds, target, aSelector, userInfo, repeats);
        }

        /// <summary>
        /// Invalidates this timer.
        /// </summary>
        public void invalidate() {
            this._timer.Stop();
            this._timer.Dispose();

            _invalidated = true;
        }

        bool _invalidated = false;

        private void _timer_Tick( object sender, System.EventArgs e)
        {
            if (_target != null && _selector != null)
            {
                NSApplication.NSApp.ProcessWindowsEvent(_target, _selector, new object[] { this });
            }

            // The flag keeps a timer already invalidated inside its own callback from being
            // stopped and disposed twice.
            if (!_repeats && !_invalidated)
                invalidate();
        }
    }
}
