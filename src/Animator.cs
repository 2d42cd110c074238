using System;
using System.Diagnostics;
using System.Timers;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace BattleMeister {
    /// <summary>
    /// This class is a wrapper for the timed animation events. The timer
    /// fires on its own thread; updates are marshalled to the form's thread.
    /// </summary>
    class Animator {
        /// <summary>
        /// lastMs is the stopwatch time of the last tick that was acted on; it starts at 0.
        /// </summary>
        private double lastMs = 0;
        private Stopwatch elapsedMs = new Stopwatch();
        private int intervalMs = 0;
        /// <summary>
        /// Incremented before each call, so the first animChange call receives 1.
        /// </summary>
        private long eventCount;
        private bool _logFlag;

        System.Timers.Timer aTimer;
        System.Windows.Forms.Form anyForm;

        private AnimationChangeDelegate _animChangeMethod;
        private NoArgDelegate _updateMethod;
        private NoArgDelegate _refreshMethod;

        public delegate void AnimationChangeDelegate(long ev);
        public delegate void NoArgDelegate();
        private delegate void updatePicDelegate(int notused); // wrapper for use with Invoke

        /// <summary>
        /// Starts the animation timer. On each tick the animation change delegate
        /// is called with the event count, then the update and refresh delegates
        /// are called on the form's thread.
        /// </summary>
        /// <param name="anyF">Form whose thread runs the update and refresh.</param>
        /// <param name="intvl">Int number of milliseconds to wait between each new animation tick</param>
        /// <param name="animChangeMeth">Called with the event count on each tick</param>
        /// <param name="updateMeth">Code to advance the animation</param>
        /// <param name="refreshMeth">Code to show the change to the user.</param>
        /// <param name="logFlag">true to log each tick</param>
        public Animator(Form anyF, int intvl, AnimationChangeDelegate animChangeMeth, NoArgDelegate updateMeth, NoArgDelegate refreshMeth, bool logFlag)
        {
            anyForm = anyF;
            _animChangeMethod = animChangeMeth;
            _updateMethod = updateMeth;
            _refreshMethod = refreshMeth;
            _logFlag = logFlag;
            intervalMs = intvl;
            MyLog.WriteLine("Animator: start at ms=" + Utility.GetNowMilliseconds());
            lastMs = 0;
            elapsedMs.Reset();
            elapsedMs.Start();
            aTimer = new System.Timers.Timer();
            aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            // Set the Interval to the given number of milliseconds.
            aTimer.Interval = intvl;
            // The timer starts firing once enabled, and keeps firing until StopTimer is called.
            aTimer.Enabled = true;
        }

        /// <summary>
        /// Handler for when enough time has elapsed to fire a new animation event.
        /// This is the root of all animation events.
        /// </summary>
        /// <param name="source">The timer.</param>
        /// <param name="e">Timer event data.</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Synchronized locks this instance, so ticks that overlap run one at a time and lastMs
            // and eventCount are never updated by two threads at once.
            double newMs = elapsedMs.ElapsedMilliseconds;
            // Drops ticks that come too soon after the last accepted one. With interval 100 and
            // lastMs 250, a tick at 320 is dropped (70 < 100) and a tick at 360 is accepted.
            if ((newMs - lastMs) < intervalMs) return;
            if (_logFlag) MyLog.WriteLine("Anim.OnTimedEvent: start at ms=" + Utility.GetNowMilliseconds());
            lastMs = newMs;
            eventCount++;
            // Called on the timer thread, not the form's thread.
            _animChangeMethod(eventCount);
            updatePic(10);

        }
        public void StopTimer()
        {
            // Only disables the timer; a tick that has already started still finishes.
            aTimer.Enabled = false;
        }

        /// <summary>
        /// Calls the update and refresh delegates on the form's thread.
        /// </summary>
        /// <param name="secondsInterval">Not used.</param>
        private void updatePic(int secondsInterval)
        {
            // Invoke so the form's thread gets the call rather than the timer thread.
            if (anyForm.InvokeRequired)
            {
                if (_logFlag) MyLog.WriteLine("Anim.updatePic: updatePicDeleg at ms=" + Utility.GetNowMilliseconds());
                // Invoke re-enters this method on the form's thread, where the update and refresh
                // branch runs.
                updatePicDelegate d = new updatePicDelegate(updatePic);
                try
                {
                    object[] sg = { secondsInterval };
                    // Invoke blocks this timer thread, still holding the lock, until the form's
                    // thread finishes. The argument array must match updatePicDelegate's single
                    // int.
                    anyForm.Invoke(d, sg);
                }
                catch (Exception ex)
                {
                    // Failures here, for example when the form is gone, are logged and the tick is
                    // lost; the timer keeps running.
                    MyLog.WriteLine("updatePic: got exception" + ex + ", on Invoke");
                }
            }
            else
            {
                if (_logFlag) MyLog.WriteLine("Anim.updatePic: update/refresh at ms=" + Utility.GetNowMilliseconds());
                _updateMethod();
                _refreshMethod();
            }
        }
    }
}
