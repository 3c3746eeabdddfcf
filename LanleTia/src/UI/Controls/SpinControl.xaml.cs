using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LanleTia.UI.Controls
{
    /// <summary>
    /// A whole number typed or stepped with the arrows, kept within Min and Max when they are set.
    /// ValueChanged is raised when the user changes the number.
    /// </summary>
    public partial class SpinControl : UserControl
    {
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SpinControl));

        private int _value;
        private bool _settingText;

        public SpinControl()
        {
            InitializeComponent();
            // Both bounds are nullable, and a caller that sets one to null removes that limit from
            // both clamping and IsValid.
            Min = 1;
            Max = 999999999;
            SetText();
        }

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public int? Min { get; set; }

        public int? Max { get; set; }

        public int Value
        {
            get { return _value; }
            set
            {
                // This setter neither clamps to Min and Max nor raises ValueChanged; only the
                // arrows and typing do that.
                _value = value;
                SetText();
            }
        }

        /// <summary>
        /// True when the text is a whole number within Min and Max.
        /// </summary>
        public bool IsValid()
        {
            int value;
            if (!int.TryParse(_textBox.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value))
            {
                return false;
            }
            return (!Min.HasValue || value >= Min.Value) && (!Max.HasValue || value <= Max.Value);
        }

        private void SetText()
        {
            // The flag makes TextBox_TextChanged ignore text written here, so setting Value never
            // raises ValueChanged.
            _settingText = true;
            _textBox.Text = _value.ToString(CultureInfo.CurrentCulture);
            _settingText = false;
        }

        private void Step(int delta)
        {
            int value = _value + delta;
            if (Min.HasValue && value < Min.Value)
            {
                value = Min.Value;
            }
            if (Max.HasValue && value > Max.Value)
            {
                value = Max.Value;
            }
            // No event is raised when clamping leaves the number unchanged. For example, Up at Max
            // 10 with the value at 10 stays silent.
            if (value != _value)
            {
                Value = value;
                RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
            }
        }

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            Step(1);
        }

        private void Down_Click(object sender, RoutedEventArgs e)
        {
            Step(-1);
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any non-digit in the composed text rejects the whole input, so a minus sign cannot
            // be typed.
            foreach (char c in e.Text)
            {
                if (!char.IsDigit(c))
                {
                    e.Handled = true;
                }
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_settingText)
            {
                return;
            }

            int value;
            bool valid = int.TryParse(_textBox.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
            // Parsed text becomes the value even when it lies outside Min and Max; only the red
            // colour and IsValid show that. Text that does not parse, such as an empty box, keeps
            // the last number.
            if (valid)
            {
                _value = value;
                RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
            }
            _textBox.Foreground = IsValid() ? SystemColors.WindowTextBrush : Brushes.Red;
        }
    }
}
