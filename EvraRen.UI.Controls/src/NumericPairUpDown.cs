/*
 * An up-down control that edits a NumericPair shown as two numbers joined by a delimiter, such as
 * "3/7". Four bounds limit the pair: the smaller member stays within
 * Minimum..MaximumOfSmallerValue and the bigger within MinimumOfBiggerValue..Maximum. Each bound
 * setter adjusts the other bounds and re-constrains the current value. The up and down buttons
 * commit any typed text first, then step a copy of the pair and assign it to Value. Value raises
 * ValueChanged and rewrites the text only when the pair actually changes. Between BeginInit and
 * EndInit, text updates are deferred.
 */
namespace EvraRen.UI.Controls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Forms;
    using EvraRen.Utilities.Contracts;

    public sealed class NumericPairUpDown : UpDownBase, ISupportInitialize
    {
        private const int DefaultMinimum = 0;
        private const int DefaultMaximum = 100;
        private const int DefaultIncrement = 1;
        private static readonly NumericPair DefaultValue =
            new NumericPair { FirstValue = DefaultMinimum, SecondValue = DefaultMinimum };
        private static readonly char DefaultDelimeter = '/';

        private NumericPair currentValue = DefaultValue;

        private char delimeter = DefaultDelimeter;
        private int increment = DefaultIncrement;

        private int maximum = DefaultMaximum;
        private int maximumOfSmallerValue = DefaultMaximum;
        private int minimum = DefaultMinimum;
        private int minimumOfBiggerValue = DefaultMinimum;

        public NumericPairUpDown()
        {
            // added so the textbox doesn't appear empty (like NumericUpDown uses '0')
            // UpdateEditText will change this at design time and startup.
            Text = "0/0";
        }

        /// <summary>
        /// Determines whether user can input only single value that will be used as
        /// value for both values.
        /// </summary>
        [Category("Data")]
        [Description("Determines whether user can input only single value that will be used as value for both values.")]
        public bool AllowSingleValue { get; set; }

        /// <summary>
        /// Determines whether to display single or both values when they are
        /// equal. Can be set to true only if AllowSingleValue is true.
        /// </summary>
        [Category("Data")]
        [Description("Determines whether to display single or both values when they are equal. Can be set to true only if AllowSingleValue is true.")]
        public bool ShowSingleWhenEqual { get; set; }

        [Category("Data")]
        [Description("Delimeter between shown values.")]
        public char Delimeter
        {
            get { return delimeter; }
            set { delimeter = value; }
        }

        [Category("Data")]
        public int Increment
        {
            get
            {
                return increment;
            }
            set
            {
                // No default to throw something in this case, so this is the most appropriate option
                LegacyContract.Requires<ArgumentException>(value >= 0);

                increment = value;
            }
        }

        /// <summary>
        /// Set by BeginInit and cleared by EndInit; while it is true, UpdateEditText leaves the
        /// text alone.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Bindable(false), Browsable(false)]
        public bool Initializing { get; private set; }

        [Category("Data")]
        public int Maximum
        {
            get
            {
                return maximum;
            }
            // Lowering Maximum writes minimum directly but lowers MaximumOfSmallerValue through
            // its property, whose setter can cascade further. For example, with both at 100,
            // setting Maximum to 50 makes both 50 before the value is re-clamped.
            set
            {
                maximum = value;
                if (minimum > maximum)
                    // min/max values are swapped!
                    minimum = maximum;
                // maximum must always be >= MaximumOfSmallerValue
                if (maximum < MaximumOfSmallerValue)
                    // min/max values are swapped!
                    MaximumOfSmallerValue = maximum;
                // Each bound setter ends by re-clamping the current pair, so changing a bound can
                // raise ValueChanged and rewrite the text.
                Value = Constrain(currentValue);
            }
        }

        [Category("Data")]
        public int MaximumOfSmallerValue
        {
            get
            {
                return maximumOfSmallerValue;
            }
            set
            {
                maximumOfSmallerValue = value;
                // maximum must always be >= MaximumOfSmallerValue
                if (Maximum < maximumOfSmallerValue)
                    Maximum = maximumOfSmallerValue;
                // minimumOfBiggerValue must always be <= MaximumOfSmallerValue
                if (MinimumOfBiggerValue > maximumOfSmallerValue)
                    MinimumOfBiggerValue = maximumOfSmallerValue;
                Value = Constrain(currentValue);
            }
        }

        [Category("Data")]
        public int Minimum
        {
            get
            {
                return minimum;
            }
            // When Minimum rises above maximum, maximum is written to the field directly, so the
            // Maximum setter's own cascade and re-clamp do not run at that point.
            set
            {
                minimum = value;
                if (minimum > maximum)
                    // min/max values are swapped!
                    maximum = minimum;
                // minimumOfBiggerValue must always be >= Minimum
                if (minimum > MinimumOfBiggerValue)
                    MinimumOfBiggerValue = minimum;
                Value = Constrain(currentValue);
            }
        }

        [Category("Data")]
        public int MinimumOfBiggerValue
        {
            get
            {
                return minimumOfBiggerValue;
            }
            set
            {
                minimumOfBiggerValue = value;
                // minimum must always be <= MinimumOfBiggerValue
                if (Minimum > minimumOfBiggerValue)
                    Minimum = minimumOfBiggerValue;
                // maximumOfSmallerValue must always be >= MinimumOfBiggerValue
                if (MaximumOfSmallerValue < minimumOfBiggerValue)
                    MaximumOfSmallerValue = minimumOfBiggerValue;
                Value = Constrain(currentValue);
            }
        }

        /// <summary>
        /// Gets or sets how the value is changed when up/down is processed.
        /// </summary>
        [Category("Data")]
        [Description("Gets or sets how the value is changed when up/down is processed.")]
        public NumericPairUpDownMode Mode { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Bindable(false), Browsable(false)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Bindable(false), Browsable(false)]
        public NumericPair Value
        {
            get
            {
                // reading Value while editing (via text box) should
                // start parsing the typed text value and update the pair
                if (UserEdit)
                    ValidateEditText();
                return currentValue;
            }
            set
            {
                // Assigning an equal pair does nothing: no event and no text rewrite. A new pair
                // is stored as given, without Constrain, so callers clamp first where bounds must
                // hold.
                if (!value.Equals(currentValue))
                {
                    currentValue = value;
                    OnValueChanged(EventArgs.Empty);
                    UpdateEditText();
                }
            }
        }

        public bool IgnoreMouseWheelWhenNotFocused { get; set; }

        // ISupportInitialize
        public void BeginInit()
        {
            Initializing = true;
        }

        // ISupportInitialize
        public void EndInit()
        {
            Initializing = false;
            // During initialisation, bound setters may already have changed the value, but the
            // text was not refreshed. This clamps once more; now that Initializing is false, the
            // Value setter or the explicit call below shows the final text.
            Value = Constrain(currentValue);

            // A single displayed number can only parse back into a pair when single values are
            // allowed, so one setting forces the other.
            if (ShowSingleWhenEqual)
                AllowSingleValue = true;

            UpdateEditText();
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler TextChanged {
            add { base.TextChanged += value; }
            remove { base.TextChanged -= value; }
        }

        /// <summary>
        /// May be used to allow not focused control scroll when mouse is over it.
        /// If set, and control is not focused, then will not process mouse wheel event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // The wheel event is marked handled and base handling is skipped, so the value does
            // not step while the control lacks focus.
            if (IgnoreMouseWheelWhenNotFocused && !Focused)
            {
                ((HandledMouseEventArgs)e).Handled = true;
            }
            else
            {
                base.OnMouseWheel(e);
            }
        }

        /// <summary>
        /// Widens the bounds just enough to contain the pair, then assigns it unclamped. For
        /// example, with bounds 0..100 and the pair (120,5), Maximum becomes 120 and the other
        /// bounds stay, so (120,5) is kept exactly.
        /// </summary>
        public void SetAnyValue(NumericPair value)
        {
            Minimum = Math.Min(Minimum, Math.Min(value.FirstValue, value.SecondValue));
            MinimumOfBiggerValue = Math.Min(
                MinimumOfBiggerValue, Math.Max(value.FirstValue, value.SecondValue));
            Maximum = Math.Max(Maximum, Math.Max(value.FirstValue, value.SecondValue));
            MaximumOfSmallerValue = Math.Max(
                MaximumOfSmallerValue, Math.Min(value.FirstValue, value.SecondValue));
            Value = value;
        }

        public event EventHandler ValueChanged;

        /// <summary>
        /// FirstValue is clamped first, and the second call sees the updated FirstValue. With
        /// Minimum 0, MinimumOfBiggerValue 10, MaximumOfSmallerValue 50 and Maximum 100, the pair
        /// (5,5) first becomes (10,5). SecondValue is then the smaller member within 0..50, so the
        /// result is (10,5).
        /// </summary>
        private NumericPair Constrain(NumericPair value)
        {
            Constrain(
                ref value.FirstValue,
                (value.FirstValue < value.SecondValue), (value.FirstValue > value.SecondValue));
            Constrain(
                ref value.SecondValue,
                (value.FirstValue > value.SecondValue), (value.FirstValue < value.SecondValue));
            return value;
        }

        /// <summary>
        /// A member equal to the other is neither smaller nor bigger, so it is held to
        /// MinimumOfBiggerValue..MaximumOfSmallerValue, the range both members can share.
        /// </summary>
        private void Constrain(ref int value, bool isSmaller, bool isBigger)
        {
            int min = isSmaller ? Minimum : MinimumOfBiggerValue;
            int max = isBigger ? Maximum : MaximumOfSmallerValue;

            if (value < min)
                value = min;
            if (value > max)
                value = max;
        }

        /// <summary>
        /// Pending typed text is parsed first so that the step applies to what the user sees.
        /// NumericPair is a struct, so a copy is stepped and then assigned through Value, which
        /// raises ValueChanged.
        /// </summary>
        public override void DownButton()
        {
            if (UserEdit)
                ParseEditText();

            NumericPair newValue = currentValue;
            newValue.DecrementInplace(Mode, Increment,
                Minimum, MinimumOfBiggerValue);
            Value = newValue;
        }

        protected override void OnTextBoxKeyPress(object source, KeyPressEventArgs e)
        {
            base.OnTextBoxKeyPress(source, e);

            var parent = CultureInfo.CurrentCulture;
            var numberFormatInfo = parent.NumberFormat;

            var decimalInput = numberFormatInfo.NumberDecimalSeparator;
            var digitsSeparator = numberFormatInfo.NumberGroupSeparator;
            var negativeSign = numberFormatInfo.NegativeSign;
            var userInput = e.KeyChar.ToString();

            // The key is swallowed unless it is a digit, one of the current culture's decimal
            // separator, group separator or negative sign, backspace, or the delimiter. Keys
            // pressed with Ctrl or Alt also pass through.
            if (!(char.IsDigit(e.KeyChar))
                & (!userInput.Equals(decimalInput))
                & (!userInput.Equals(digitsSeparator))
                & (!userInput.Equals(negativeSign))
                & (e.KeyChar != '\b')
                & ((Control.ModifierKeys & (Keys.Control | Keys.Alt)) == 0)
                & (e.KeyChar != Delimeter))
            {
                e.Handled = true;
            }
        }

        private void OnValueChanged(EventArgs e)
        {
            var handler = ValueChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Leaving the control commits any typed text and redisplays it as the formatted pair.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (UserEdit)
                UpdateEditText();
        }

        private void ParseEditText()
        {
            // Empty pieces are dropped, so "3//7" still yields two parts. "3/7" parses to (3,7). A
            // lone "7" parses to (7,7) only when AllowSingleValue is set.
            string[] substrings = Text.Split(new[] { Delimeter }, StringSplitOptions.RemoveEmptyEntries);
            if ((substrings.Length == 2) ||
                (AllowSingleValue && (substrings.Length == 1)))
            {
                int newFirst, newSecond;
                // With one substring this index is 0, so the single number is used for both
                // members.
                int minusShiftIndex = substrings.Length - 1;
                if (int.TryParse(substrings[0],
                        NumberStyles.Integer, CultureInfo.CurrentCulture, out newFirst) &&
                    int.TryParse(substrings[minusShiftIndex],
                        NumberStyles.Integer, CultureInfo.CurrentCulture, out newSecond))
                {
                    // A successful parse is clamped before it is assigned. On any failure the
                    // current pair stays, and ValidateEditText then redisplays it over the
                    // rejected text.
                    Value = Constrain(new NumericPair { FirstValue = newFirst, SecondValue = newSecond });
                    // UserEdit will be false then
                }
            }

            // error
            UserEdit = false;
        }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            string result = base.ToString();
            result += ", Minimum = " + Minimum.ToString(CultureInfo.CurrentCulture) +
                ", Maximum = " + Maximum.ToString(CultureInfo.CurrentCulture);
            return result;
        }

        public override void UpButton()
        {
            if (UserEdit)
                ParseEditText();

            NumericPair newValue = currentValue;
            newValue.IncrementInplace(Mode, Increment,
                Maximum, MaximumOfSmallerValue);
            Value = newValue;
        }

        /// <summary>
        /// With ShowSingleWhenEqual, (4,4) is shown as "4". Otherwise, with the default delimiter,
        /// it is shown as "4/4".
        /// </summary>
        private string GetNumberText(NumericPair value)
        {
            if (ShowSingleWhenEqual && (value.FirstValue == value.SecondValue))
                return value.FirstValue.ToString();
            return string.Format("{0}{1}{2}", value.FirstValue, Delimeter, value.SecondValue);
        }

        /// <summary>
        /// Typed text is committed before the text is overwritten, so user input is not lost.
        /// ChangingText tells UpDownBase that the following text change is programmatic, so it is
        /// not recorded as a user edit.
        /// </summary>
        protected override void UpdateEditText()
        {
            if (Initializing)
                return;

            if (UserEdit)
                ParseEditText();

            ChangingText = true;
            Text = GetNumberText(currentValue);
        }

        protected override void ValidateEditText()
        {
            // see base
            ParseEditText();
            UpdateEditText();
        }

        /// <summary>
        /// Lists the relations the bound setters keep between the four bounds, and the non-negative
        /// step size.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvraRen.Utilities.Contracts.LegacyContract.Requires<System.ArgumentException>(System.Boolean)")]
        private void ObjectInvariant()
        {
            LegacyContract.Invariant(maximum >= maximumOfSmallerValue);
            LegacyContract.Invariant(minimum <= minimumOfBiggerValue);
            LegacyContract.Invariant(minimum <= maximum);
            LegacyContract.Invariant(increment >= 0);
        }
    }
}
