// Stand-in for the MahApps.Metro package, which the package registry does not serve.
// It holds only the members that EasySync calls, written from those calls.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>The base window of the program's windows.</summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>A button that shows its Title.</summary>
    public class Tile : Button
    {
        public string Title
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }

    /// <summary>A switch that shows its Header; Toggled is raised whenever IsOn changes.</summary>
    public class ToggleSwitch : CheckBox
    {
        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register(
            nameof(IsOn), typeof(bool), typeof(ToggleSwitch),
            new FrameworkPropertyMetadata(false, (d, e) => ((ToggleSwitch)d).OnIsOnChanged()));

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        public object Header
        {
            get { return Content; }
            set { Content = value; }
        }

        public event RoutedEventHandler Toggled;

        // SetCurrentValue keeps a binding on IsOn in place when the user switches.
        protected override void OnToggle()
        {
            SetCurrentValue(IsOnProperty, !IsOn);
        }

        private void OnIsOnChanged()
        {
            IsChecked = IsOn;
            Toggled?.Invoke(this, new RoutedEventArgs());
        }
    }

    /// <summary>
    /// A field for a number: an empty field gives null, and Value is never below Minimum.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, (d, e) => ((NumericUpDown)d).OnValueChanged((double?)e.OldValue, (double?)e.NewValue),
                (d, value) => value == null ? null : (object)Math.Max((double)value, ((NumericUpDown)d).Minimum)));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum { get; set; } = double.MinValue;

        public event RoutedPropertyChangedEventHandler<double?> ValueChanged;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (Text.Trim() == "")
            {
                SetCurrentValue(ValueProperty, null);
            }
            else if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double typed))
            {
                SetCurrentValue(ValueProperty, typed);
            }
        }

        // The field shows the value it holds, raised to Minimum, once the user leaves it.
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            Text = Convert.ToString(Value, CultureInfo.CurrentCulture);
        }

        private void OnValueChanged(double? oldValue, double? newValue)
        {
            if (!IsKeyboardFocusWithin)
            {
                Text = Convert.ToString(newValue, CultureInfo.CurrentCulture);
            }
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double?>(oldValue, newValue));
        }
    }
}
