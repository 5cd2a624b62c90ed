/*
 * Locks a resizable WinForms form to its current size and later restores it. Disabling first saves
 * the border style, minimize and maximize boxes and size limits, then sets a fixed single border,
 * hides the control box and pins both size limits to the current size. Enabling writes the saved
 * values back and turns the control box on. ResizeEnabled reads the live form, so SetResizeEnabled
 * skips calls that would not change the state.
 */
using System;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    public class FormResizeDisabler : IResizableFormMadeFixable
    {
        /// <summary>
        /// Construct.
        /// </summary>
        /// <param name="resizableForm"></param>
        public FormResizeDisabler(Form resizableForm)
        {
            // Assigned before the check because ResizeEnabled reads the form.
            _form = resizableForm;

            // Make sure that we can control it.
            if (!ResizeEnabled)
            {
                throw new ArgumentException("Specified form must be resizable.", "resizableForm");
            }
        }

        /// <summary>
        /// Current state returned from the saved state of resize possibilities.
        /// </summary>
        public bool ResizeEnabled
        {
            get
            {
                // A fixed border still counts as resizable while either the minimize or maximize
                // box is shown.
                return _form.FormBorderStyle == FormBorderStyle.Sizable ||
                       _form.FormBorderStyle == FormBorderStyle.SizableToolWindow || _form.MinimizeBox ||
                       _form.MaximizeBox;
            }
        }

        /// <summary>
        /// Sets the resizability state to the form.
        /// </summary>
        /// <param name="enable"></param>
        public void SetResizeEnabled(bool enable)
        {
            // This guard stops a second disable from overwriting the saved values with the already
            // locked ones.
            if (ResizeEnabled == enable)
            {
                return;
            }

            if (enable)
            {
                RestoreOriginalValues();
            }
            else
            {
                // Saving must come before DisableResize, which overwrites every value being saved.
                SaveCurrentValuesForResizable();
                DisableResize();
            }
        }

        private void SaveCurrentValuesForResizable()
        {
            if (!ResizeEnabled)
            {
                throw new InvalidOperationException("State can only be saved for resizable forms.");
            }

            // remember original values
            _origFormBorderStyle = _form.FormBorderStyle;
            _origMinimizeBox = _form.MinimizeBox;
            _origMaximizeBox = _form.MaximizeBox;
            _origMinSize = _form.MinimumSize;
            _origMaxSize = _form.MaximumSize;
        }

        private void RestoreOriginalValues()
        {
            // ControlBox is not saved, so enabling always turns it back on.
            _form.ControlBox = true;
            _form.MinimizeBox = _origMinimizeBox;
            _form.MaximizeBox = _origMaximizeBox;
            _form.FormBorderStyle = _origFormBorderStyle;
            _form.MinimumSize = _origMinSize;
            _form.MaximumSize = _origMaxSize;
        }

        private void DisableResize()
        {
            _form.ControlBox = false;
            _form.MinimizeBox = false;
            _form.MaximizeBox = false;
            _form.FormBorderStyle = FormBorderStyle.FixedSingle;
            // Equal minimum and maximum sizes stop resizing; for example, a 400x300 form gets both
            // limits set to 400x300.
            _form.MinimumSize = _form.Size;
            _form.MaximumSize = _form.Size;
        }

        private readonly Form _form;
        private FormBorderStyle _origFormBorderStyle;
        private bool _origMaximizeBox;
        private System.Drawing.Size _origMaxSize;
        private bool _origMinimizeBox;
        private System.Drawing.Size _origMinSize;
    }
}
