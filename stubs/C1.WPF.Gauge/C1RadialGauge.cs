// Stand-in for the C1 WPF radial gauge control (C1.WPF.Gauge.C1RadialGauge), holding only the members the program calls.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Gauge
{
    /// <summary>
    /// A control with the gauge's value range; its look comes from the template of the derived control.
    /// </summary>
    public class C1RadialGauge : Control
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(C1RadialGauge), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(C1RadialGauge), new PropertyMetadata(100.0));
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(C1RadialGauge), new PropertyMetadata(0.0));

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
