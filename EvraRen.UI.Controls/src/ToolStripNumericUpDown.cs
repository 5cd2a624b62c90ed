using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using EvraRen.Utilities;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Numeric up-down hosted in a tool strip; the numeric members forward to the hosted control.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class ToolStripNumericUpDown : ToolStripControlHostWithParameterLessConstructor
    {
        public ToolStripNumericUpDown()
            : base(new NumericUpDownEx())
        {
            // Re-raised with the strip item as sender, not the hosted control.
            NumericUpDownControl.ValueChanged += (s, e) => ValueChanged.SafeInvoke(this, e);
        }

        [Browsable(false)]
        public NumericUpDownEx NumericUpDownControl
        {
            // The NumericUpDownEx handed to the base constructor.
            get { return (NumericUpDownEx)Control; }
        }

        public decimal Value
        {
            get { return NumericUpDownControl.Value; }
            // A NumericUpDown throws when Value is outside Minimum..Maximum, so set the limits
            // first.
            set { NumericUpDownControl.Value = value; }
        }

        public decimal Minimum
        {
            get { return NumericUpDownControl.Minimum; }
            set { NumericUpDownControl.Minimum = value; }
        }

        public decimal Maximum
        {
            get { return NumericUpDownControl.Maximum; }
            set { NumericUpDownControl.Maximum = value; }
        }

        public int DecimalPlaces
        {
            get { return NumericUpDownControl.DecimalPlaces; }
            set { NumericUpDownControl.DecimalPlaces = value; }
        }

        /// <summary>
        /// Raised when the hosted control's value changes.
        /// </summary>
        public event EventHandler ValueChanged;
    }
}
