/*
 * Lets one NumericUpDownEx edit several Minimum/Maximum/Value sets, showing the one at the current
 * index. Reinitialize swaps in the content objects and subscribes to their changes.
 * SetCurrentIndex saves the control's state to the outgoing content before loading the incoming
 * one. Edits in the control reach the current content through OnValueChanged and the Minimum and
 * Maximum setters, while outside changes to that content come back through PropertyChanged.
 * _ignoreValueChangedEvents stops each direction from echoing into the other.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Utilities;

namespace EvraRen.UI.Controls
{
    public class MultiNumericUpDownEx : NumericUpDownEx
    {
        /// <summary>
        /// Empty until Reinitialize; while _currentIndex is -1, control-to-content copies are
        /// skipped.
        /// </summary>
        private MultiNumericUpDownExContent[] _contents = new MultiNumericUpDownExContent[0];
        private int _currentIndex = -1;
        private bool _ignoreValueChangedEvents;

        public MultiNumericUpDownEx()
        {
        }

        public int ContentCount { get { return _contents.Length; } }

        public int CurrentIndex { get { return _currentIndex; } }

        /// <summary>
        /// Hides the base property so that a range change made in code is also stored in the
        /// current content; the designer does not serialize it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new decimal Minimum { get { return base.Minimum; } set { base.Minimum = value; UpdateContentFromControlWhileIgnoringEvents(); } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new decimal Maximum { get { return base.Maximum; } set { base.Maximum = value; UpdateContentFromControlWhileIgnoringEvents(); } }

        public void Reinitialize(int currentIndex, params MultiNumericUpDownExContent[] contents)
        {
            // Rejects an empty array, an index outside it, and any null entry.
            if (contents.Length == 0)
            {
                throw new ArgumentException("At least one content is needed.");
            }
            if ((currentIndex < 0) || (currentIndex >= contents.Length))
            {
                throw new ArgumentOutOfRangeException();
            }
            if (contents.Any(t => t == null))
            {
                throw new ArgumentNullException();
            }

            // Unsubscribing from the old contents first keeps them from driving the control after
            // they are replaced.
            UnregisterEvents();

            _contents = contents;
            // Reset to -1 so SetCurrentIndex cannot return early on an equal index. It also stops
            // the control's old state from being written into the new array's entry at the old
            // index.
            _currentIndex = -1;
            SetCurrentIndex(currentIndex);

            RegisterEvents();
        }

        public void SetCurrentIndex(int newIndex)
        {
            if ((newIndex < 0) || (newIndex >= ContentCount))
            {
                throw new ArgumentOutOfRangeException();
            }
            if (newIndex == CurrentIndex)
            {
                return;
            }

            if (CurrentIndex >= 0)
            {
                // Saves the control's current range and value into the outgoing content before
                // switching.
                UpdateContentFromControlWhileIgnoringEvents();
            }

            _currentIndex = newIndex;
            UpdateControlFromContentWhileIgnoringEvents();
        }

        private void UpdateContentFromControlWhileIgnoringEvents()
        {
            // Skips when a copy is already running or no content is selected.
            if (_ignoreValueChangedEvents || CurrentIndex < 0)
            {
                return;
            }

            _ignoreValueChangedEvents = true;
            // Each write can raise PropertyChanged; the flag makes the handler's two calls return
            // at once.
            _contents[CurrentIndex].Minimum = Minimum;
            _contents[CurrentIndex].Maximum = Maximum;
            _contents[CurrentIndex].Value = Value;
            _ignoreValueChangedEvents = false;
        }

        /// <summary>
        /// BeginInit and EndInit let Minimum, Maximum and Value be set in any order without the
        /// control clamping them against each other partway through. EndInit then fits the value to
        /// the final range.
        /// </summary>
        private void UpdateControlFromContentWhileIgnoringEvents()
        {
            if (_ignoreValueChangedEvents)
            {
                return;
            }

            BeginInit();
            _ignoreValueChangedEvents = true;
            // These go through the new Minimum and Maximum setters, whose write-back is skipped
            // while the flag is set.
            Minimum = _contents[CurrentIndex].Minimum;
            Maximum = _contents[CurrentIndex].Maximum;
            Value = _contents[CurrentIndex].Value;
            _ignoreValueChangedEvents = false;
            EndInit();
        }

        /// <summary>
        /// Any value change, whether typed or set in code, is stored in the current content.
        /// </summary>
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);

            UpdateContentFromControlWhileIgnoringEvents();
        }

        private void MultiNumericUpDownEx_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only when the sender is the content at CurrentIndex; other contents are read
            // when they become current.
            if (_contents.IndexOfFirst(item => item == sender, 0) == CurrentIndex)
            {
                UpdateControlFromContentWhileIgnoringEvents();
                // Copies the control's resulting state back so content and control agree. For
                // example, a content Value of 15 with range 0 to 10 ends up as 10 in both.
                UpdateContentFromControlWhileIgnoringEvents();
            }
        }

        /// <summary>
        /// Unsubscribes so that contents which outlive the control no longer hold it through their
        /// event.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnregisterEvents();
            }

            base.Dispose(disposing);
        }

        private void RegisterEvents()
        {
            foreach (var content in _contents)
            {
                content.PropertyChanged += MultiNumericUpDownEx_PropertyChanged;
            }
        }

        private void UnregisterEvents()
        {
            foreach (var content in _contents)
            {
                content.PropertyChanged -= MultiNumericUpDownEx_PropertyChanged;
            }
        }
    }

    /// <summary>
    /// A plain holder that raises PropertyChanged only when a value actually changes. It has no
    /// range check, because the control clamps values when it loads the content.
    /// </summary>
    public class MultiNumericUpDownExContent : INotifyPropertyChanged
    {
        private decimal _maximum;
        private decimal _minimum;
        private decimal _value;

        public MultiNumericUpDownExContent()
        {
            Minimum = decimal.Zero;
            Maximum = decimal.Zero;
            Value = decimal.Zero;
        }

        public decimal Minimum { get { return _minimum; } set { if (_minimum != value) { _minimum = value; OnPropertyChanged("Minimum"); } } }

        public decimal Maximum { get { return _maximum; } set { if (_maximum != value) { _maximum = value; OnPropertyChanged("Maximum"); } } }

        public decimal Value { get { return _value; } set { if (_value != value) { _value = value; OnPropertyChanged("Value"); } } }

        public event PropertyChangedEventHandler PropertyChanged;

        public override string ToString()
        {
            // Formats as, for example, "[0-10] 5".
            return string.Format("[{0}-{1}] {2}", Minimum, Maximum, Value);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
