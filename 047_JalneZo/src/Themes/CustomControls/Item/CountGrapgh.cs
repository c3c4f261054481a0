/*
 * A radial gauge from the C1 gauge library, with a default style keyed to its own type. It adds an
 * integer MaxValue that is mirrored into the gauge's Maximum, plus three string properties and a
 * bool flag as dependency properties. Only MaxValue has a change callback; the other properties
 * only store values.
 */
using C1.WPF.Gauge;
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Item
{
    public class CountGrapgh : C1RadialGauge
    {
        #region static field and constants

        /// <summary>
        /// MaxValue defaults to 100, but its callback runs only when the value changes. Maximum
        /// therefore takes MaxValue only after MaxValue is set to something other than its current
        /// value, and setting 100 on a new control leaves Maximum untouched.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty
            = DependencyProperty.Register("MaxValue", typeof(int), typeof(CountGrapgh),
                  new PropertyMetadata(100, OnMaximumChanged));

        public int MaxValue
        {
            get => (int)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// The cast holds because this callback is registered only for CountGrapgh.
        /// </summary>
        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CountGrapgh gauge = (CountGrapgh)d;
            gauge.UpdateIntervalFromMaximum();
        }

        private void UpdateIntervalFromMaximum()
        {
            if (this != null)
            {
                this.Maximum = MaxValue; // 新しい変更をチャートに反映
            }
        }


        /// <summary>
        /// The empty-string default makes the getter return "" rather than null until a value is
        /// assigned; the two string properties below work the same way.
        /// </summary>
        public static readonly DependencyProperty TopContentProperty
            = DependencyProperty.Register("TopContent", typeof(string), typeof(CountGrapgh),
                  new PropertyMetadata(""));

        public string TopContent
        {
            get => (string)GetValue(TopContentProperty);
            set => SetValue(TopContentProperty, value);
        }

        public static readonly DependencyProperty BottomContentProperty
            = DependencyProperty.Register("BottomContent", typeof(string), typeof(CountGrapgh),
                  new PropertyMetadata(""));

        public string BottomContent
        {
            get => (string)GetValue(BottomContentProperty);
            set => SetValue(BottomContentProperty, value);
        }

        public static readonly DependencyProperty ONOFFContentProperty
            = DependencyProperty.Register("ONOFFContent", typeof(string), typeof(CountGrapgh),
                  new PropertyMetadata(""));

        public string ONOFFContent
        {
            get => (string)GetValue(ONOFFContentProperty);
            set => SetValue(ONOFFContentProperty, value);
        }

        /// <summary>
        /// A false default keeps the getter's cast valid; WPF rejects a null default for a bool
        /// property.
        /// </summary>
        public static readonly DependencyProperty ErrFlgProperty
            = DependencyProperty.Register("ErrFlg", typeof(bool), typeof(CountGrapgh), new PropertyMetadata(false));

        public bool ErrFlg
        {
            get => (bool)GetValue(ErrFlgProperty);
            set => SetValue(ErrFlgProperty, value);
        }

        #endregion //static field and constants

        #region cunstructor and destructor

        static CountGrapgh()
        {
            // Makes default style lookup use a style keyed to CountGrapgh rather than the base
            // gauge's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CountGrapgh), new FrameworkPropertyMetadata(typeof(CountGrapgh)));
        }
        #endregion //cunstructor and destructor
    }
}
