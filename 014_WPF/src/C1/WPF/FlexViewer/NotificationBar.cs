/*
 * Shows a status message in a bar that hides itself after a delay. ShowStatus stores the text and
 * the time of the change; non-blank text makes the bar visible and starts a 200 ms
 * DispatcherTimer. Each timer tick compares the time since the last change with a delay picked by
 * the kind of the last message, and collapses the bar and stops the timer once that delay is
 * exceeded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace C1.WPF.FlexViewer
{
    /// <summary>
    /// A bar at the bottom of viewer which displays notification status.
    /// For example - "Page X of Y"
    /// </summary>
    [TemplatePart(Name = "statusText", Type = typeof(TextBlock))]
    public class NotificationBar : Control
    {
        // Delay in ticks to hide bar after NormalStatus notification.
        private const long _normalInterval = 8000000;
        // Delay in ticks to hide bar after ExtendedStatus notification.
        private const long _extendedInterval = 60000000;
        private TextBlock _statusBar;
        private const string _statusBarPartName = "statusText";

        /// <summary>
        /// UTC tick count of the last ShowStatus call; every call, blank or not, restarts the hide
        /// delay.
        /// </summary>
        private long _lastChange;
        private DispatcherTimer _timer;
        private string _tempMessage = string.Empty;
        /// <summary>
        /// Set by blank text to select the 0.8 s delay (8,000,000 ticks of 100 ns); non-blank text
        /// selects the 6 s delay.
        /// </summary>
        private bool _currentMessageIsNormalStatus;
        /// <summary>
        /// Tracks whether the bar is shown and the timer running, so ShowStatus starts the timer
        /// only once and Stop acts only once.
        /// </summary>
        private bool _visible;

        static NotificationBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NotificationBar), new FrameworkPropertyMetadata(typeof(NotificationBar)));
        }

        /// <summary>
        /// Called when the control template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {           
            base.OnApplyTemplate();

            // Get PART
            _statusBar = (TextBlock)GetTemplateChild(_statusBarPartName);

            Visibility = Visibility.Collapsed;
        }

        internal void ShowStatus(string statusText)
        {
            _lastChange = DateTimeOffset.UtcNow.Ticks;

            // Without the template part the text is dropped, but the bar still shows and hides.
            if (_statusBar != null)
            {
                _statusBar.Text = statusText;
            }

            // Hide
            if (string.IsNullOrWhiteSpace(statusText))
            {
                // Blank text does not hide the bar at once: a showing bar stays up until 0.8 s
                // after this call, e.g. blank text 2 s after a message hides it at about 2.8 s
                // instead of 6 s.
                _currentMessageIsNormalStatus = true;
                return;
            }

            _currentMessageIsNormalStatus = false;

            if (!_visible)
            {
                if (_timer == null)
                {
                    _timer = new DispatcherTimer();
                    // Polling period; the bar hides up to 200 ms after its delay has passed.
                    _timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                    _timer.Tick += timer_Tick;
                }

                // Show bar
                Visibility = Visibility.Visible;

                _timer.Start();
                _visible = true;
            }
        }

        private void timer_Tick(object sender, object e)
        {
            if (_visible && DateTimeOffset.UtcNow.Ticks - _lastChange > (_currentMessageIsNormalStatus ? _normalInterval : _extendedInterval))
            {
                Stop();
            }
        }

        private void Stop()
        {
            if (_visible)
            {
                _timer.Stop();
                // Hide bar
                Visibility = Visibility.Collapsed;
                _visible = false;
            }
        }
    }
}
