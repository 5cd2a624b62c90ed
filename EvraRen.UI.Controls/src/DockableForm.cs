/*
 * Base for document windows that the user cannot close. The close button instead moves a window
 * that is not docked as a document back into the document area, or shows a notice if it already
 * is. Only Close called from code sets the flag that lets closing go ahead. Show() without
 * arguments throws, so callers must use an overload that names the dock panel.
 */
using System;
using System.Windows.Forms;
using EvraRen.UI.Controls.Properties;
using WeifenLuo.WinFormsUI.Docking;

namespace EvraRen.UI.Controls
{
    public class DockableForm : DockContent
    {
        private bool _closeCalledProgramatically;

        protected DockableForm()
        {
            AllowEndUserDocking = false;
            CloseButton = true;
            CloseButtonVisible = true;
            AutoHidePortion = 0.50;
            // Content can only be docked as a document or floated.
            DockAreas = DockAreas.Document | DockAreas.Float;
            ShowHint = DockState.Document;
            DockStateChanged += CustomDockContent_DockStateChanged;
        }

        public new void Show()
        {
            throw new InvalidOperationException("DockableForm cannot be shown using Show(). Use an overload with a parent.");
        }

        private void CustomDockContent_DockStateChanged(object sender, EventArgs e)
        {
        }

        public new void Close()
        {
            _closeCalledProgramatically = true;
            base.Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A user close is cancelled unless Close was called from code. Other close reasons,
            // such as application exit, go to the base handler.
            if ((e.CloseReason == CloseReason.UserClosing) && !_closeCalledProgramatically)
            {
                e.Cancel = true;

                if (DockState != DockState.Document)
                {
                    // Re-docks the window as a document instead of closing it.
                    Show(DockPanel, DockState.Document);
                }
                else
                {
                    MessageBox.Show(
                        this,
                        UiControlsStrings.dockFormAlreadyDockedText,
                        UiControlsStrings.dockFormAlreadyDockedTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            }
            else
            {
                base.OnFormClosing(e);
            }
        }
    }
}
