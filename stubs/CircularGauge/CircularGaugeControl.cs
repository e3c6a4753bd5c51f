// Stand-in for the CircularGauge WPF control, a third-party circular dial that no package registry serves.
// It is not a dial: it shows the current value as a number, over a bar that places it between
// MinValue and MaxValue. Only the members the TriSonica program uses are here.
using System.Windows;
using System.Windows.Controls;

namespace CircularGauge
{
    public class CircularGaugeControl : ContentControl
    {
        private readonly TextBlock valueText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, FontSize = 20 };
        private readonly ProgressBar rangeBar = new ProgressBar { Height = 8, Maximum = 100 };
        private double currentValue;

        public CircularGaugeControl()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(valueText);
            panel.Children.Add(rangeBar);
            Content = panel;
            Width = 120;
            CurrentValue = 0.0;
        }

        public double CurrentValue
        {
            get { return currentValue; }
            set
            {
                currentValue = value;
                valueText.Text = value.ToString("0.0");
                rangeBar.Value = value;
            }
        }

        public double MinValue
        {
            get { return rangeBar.Minimum; }
            set { rangeBar.Minimum = value; }
        }

        public double MaxValue
        {
            get { return rangeBar.Maximum; }
            set { rangeBar.Maximum = value; }
        }
    }
}
