/*
 * Delays the plot tracker until the mouse rests. Each move restarts a one-shot timer, and only its
 * tick runs the base tracker update, on the UI thread and under the model's lock, using the latest
 * move. The tracker snaps to data points and may switch between series.
 */
using System;

namespace EvraRen.UI.Charts.Common {
    internal class CustomTrackerManipulator : OxyPlot.TrackerManipulator, IDisposable {
        private readonly OxyPlot.WindowsForms.PlotView _plotView;
        private readonly System.Windows.Forms.Timer _timer;
        private bool _enabled;

        private OxyPlot.OxyMouseEventArgs _lastMouseEventArgs = new OxyPlot.OxyMouseEventArgs();

        internal CustomTrackerManipulator(OxyPlot.WindowsForms.PlotView view, int delayMs)
            : base(view) {
            LockToInitialSeries = false;
            Snap = true;
            PointsOnly = true;
            _plotView = view;
            _enabled = true;

            _timer = new System.Windows.Forms.Timer { Interval = delayMs };
            _timer.Tick += Timer_Tick;
        }

        public bool Enabled {
            get { return _enabled; }
            set {
                _enabled = value;
                if (!_enabled) {
                    _timer.Stop();
                    _plotView.HideTracker();
                }
            }
        }

        public void Dispose() {
            if (_timer != null) {
                _timer.Tick -= Timer_Tick;
                _timer.Dispose();
            }
        }

        public override void Delta(OxyPlot.OxyMouseEventArgs e) {
            // A jump of more than 10 pixels since the last move hides the current tracker at once;
            // a move from (0,0) to (6,8) is exactly 10 and keeps it.
            if (_lastMouseEventArgs.Position.DistanceTo(e.Position) > 10) {
                InvokeIfRequired(_plotView, () => _plotView.HideTracker());
            }

            _lastMouseEventArgs = e;

            if (_enabled) {
                // Stopping and then starting restarts the countdown, so the delay runs from the
                // latest move.
                _timer.Stop();
                _timer.Enabled = true;
                _timer.Start();
            }
        }

        /// <summary>
        /// Empty, so the base completion step does not run when the mouse is released.
        /// </summary>
        public override void Completed(OxyPlot.OxyMouseEventArgs e) { }

        private void Timer_Tick(object sender, EventArgs e) {
            // Disabled first, so one rest shows the tracker once instead of on every interval.
            _timer.Enabled = false;
            InvokeIfRequired(_plotView, () => {
                lock (_plotView.Model.SyncRoot) {
                    base.Delta(_lastMouseEventArgs);
                }
            });
        }

        private static void InvokeIfRequired(OxyPlot.WindowsForms.PlotView plotView, Action method) {
            if (plotView.InvokeRequired) {
                plotView.Invoke(method);
            } else {
                method();
            }
        }
    }
}
