// Stand-in for the IntegerUpDown and DoubleUpDown controls of the WPFToolkit.Extended assembly,
// which no package registry serves. It offers only what the desktop manager uses: a text box with
// up and down buttons and a nullable Value.
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// A text box with up/down buttons. The buttons and the Up/Down keys add or take one from the
    /// value (an empty box counts as 0); typed text is read on Enter and when the box loses focus,
    /// and text that is not a number puts the last value back.
    /// </summary>
    public abstract class UpDownBase<T> : ContentControl where T : struct
    {
        private readonly TextBox _textBox = new TextBox();
        private readonly Func<string, T?> _parse;
        private readonly Func<T, int, T> _add;
        private T? _value;

        /// <param name="parse">Reads typed text; null when it is not a number.</param>
        /// <param name="add">Adds a step of one up or down.</param>
        protected UpDownBase(Func<string, T?> parse, Func<T, int, T> add)
        {
            _parse = parse;
            _add = add;
            var up = new RepeatButton { Content = "\u25B2", FontSize = 6, Focusable = false };
            var down = new RepeatButton { Content = "\u25BC", FontSize = 6, Focusable = false };
            up.Click += (o, e) => Step(1);
            down.Click += (o, e) => Step(-1);
            var buttons = new UniformGrid { Rows = 2, Width = 16 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);
            var panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(_textBox);
            Content = panel;

            _textBox.LostFocus += (o, e) => ReadText();
            _textBox.PreviewKeyDown += (o, e) =>
            {
                if (e.Key == Key.Enter) ReadText();
                else if (e.Key == Key.Up) Step(1);
                else if (e.Key == Key.Down) Step(-1);
                else return;
                e.Handled = true;
            };
        }

        /// <summary>
        /// The number shown; null shows an empty box.
        /// </summary>
        public T? Value
        {
            get { return _value; }
            set
            {
                _value = value;
                _textBox.Text = value.HasValue ? string.Format(CultureInfo.CurrentCulture, "{0}", value.Value) : string.Empty;
            }
        }

        private void Step(int delta)
        {
            ReadText();
            Value = _add(Value ?? default(T), delta);
        }

        private void ReadText()
        {
            Value = string.IsNullOrWhiteSpace(_textBox.Text) ? null : _parse(_textBox.Text) ?? _value;
        }
    }

    public class IntegerUpDown : UpDownBase<int>
    {
        public IntegerUpDown()
            : base(text => int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out var v) ? v : (int?)null,
                   (value, delta) => value + delta)
        {
        }
    }

    public class DoubleUpDown : UpDownBase<double>
    {
        public DoubleUpDown()
            : base(text => double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var v) ? v : (double?)null,
                   (value, delta) => value + delta)
        {
        }
    }
}
