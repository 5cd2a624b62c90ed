/*
 * Presets a DockPanel so that every floating window is a CustomFloatWindow. This lets resizing of
 * floats and end-user docking be switched on and off together. The constructor installs a theme
 * whose float window factory creates CustomFloatWindow instances. SetResizeEnabled casts each
 * float window to the resizable interface and forwards the flag, and only windows that are
 * currently floating apply it through their FormResizeDisabler. Dispose releases the float windows
 * before the panel itself.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace EvraRen.UI.Controls
{
    public sealed class DockContainer : DockPanel, IResizableFormMadeFixable
    {
        public DockContainer()
        {
            // The factory is set in the constructor, before anything can float. The cast in
            // SetResizeEnabled depends on every float window being a CustomFloatWindow. The
            // factories live in the theme, so the theme comes first.
            Theme = new VS2003Theme();
            Theme.Extender.FloatWindowFactory = new CustomFloatWindowFactory();
            BackColor = SystemColors.ControlLight;
            // Each of the four docking edges gets half of the panel.
            DockLeftPortion = .5;
            DockRightPortion = .5;
            DockTopPortion = .5;
            DockBottomPortion = .5;
            AlwaysShowTabs = true;
            ShowAutoHideContentOnHover = false;
            ShowDocumentIcon = true;
            // Size used for a newly floated window when no bounds are given.
            DefaultFloatWindowSize = new Size(640, 480);
        }

        /// <summary>
        /// True gives documents tabbed docking windows, false one document at a time without tabs
        /// (MDI style needs the panel straight on an MDI container form, which the scene window's
        /// split panel is not).
        /// </summary>
        public bool AlwaysShowTabs
        {
            // Reports true only for DockingWindow, so any other DocumentStyle reads as false.
            get { return (DocumentStyle == DocumentStyle.DockingWindow); }
            set { DocumentStyle = value ? DocumentStyle.DockingWindow : DocumentStyle.DockingSdi; }
        }

        public bool ResizeEnabled
        {
            // Each float window has its own setting, so no single value exists; the getter always
            // throws and callers must ask the float windows.
            get { throw new InvalidOperationException("Cannot be determined for DockContainer containing multiple forms."); }
        }

        public void SetResizeEnabled(bool enable)
        {
            // Loops over a copy of FloatWindows, so a change to the collection during the loop
            // cannot break enumeration.
            foreach (var floatWindow in FloatWindows.ToArray())
            {
                ((IResizableFormMadeFixable)floatWindow).SetResizeEnabled(enable);
            }

            // With false, users also cannot drag content to dock or nest it, so the layout is
            // fixed along with the window sizes.
            AllowEndUserDocking = enable;
            AllowEndUserNestedDocking = enable;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Runs from the end, so the loop stays correct if disposing a window removes it
                // from FloatWindows.
                for (int ctIndex = FloatWindows.Count - 1; ctIndex >= 0; ctIndex--)
                {
                    FloatWindows[ctIndex].Dispose();
                }
            }
                
            base.Dispose(disposing);
        }
    }

    internal class CustomFloatWindow : FloatWindow, IResizableFormMadeFixable
    {
        /// <summary>
        /// Holds this window's resize switch; ResizeEnabled reads it back.
        /// </summary>
        private readonly FormResizeDisabler _formResizeDisabler;

        protected internal CustomFloatWindow(DockPanel dockPanel, DockPane pane)
            : base(dockPanel, pane)
        {
            SetProperties(dockPanel);
            _formResizeDisabler = new FormResizeDisabler(this);
        }

        protected internal CustomFloatWindow(DockPanel dockPanel, DockPane pane, Rectangle bounds)
            : base(dockPanel, pane, bounds)
        {
            SetProperties(dockPanel);
            _formResizeDisabler = new FormResizeDisabler(this);
        }

        public bool ResizeEnabled
        {
            get { return _formResizeDisabler.ResizeEnabled; }
        }

        public void SetResizeEnabled(bool enable)
        {
            // When the window is not floating, the call does nothing and the flag is not recorded.
            if (IsFloat)
            {
                _formResizeDisabler.SetResizeEnabled(enable);
            }
        }

        /// <summary>
        /// Float windows get a sizable border, appear in the taskbar and do not redock on a
        /// title-bar double-click. The minimum size is the active document's minimum plus 10 pixels
        /// each way (300x200 becomes 310x210). When the active document is not a Control, no
        /// minimum is set.
        /// </summary>
        private void SetProperties(DockPanel dockPanel)
        {
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            DoubleClickTitleBarToDock = false;
            ShowInTaskbar = true;
            Control control = dockPanel.ActiveDocument as Control;
            if (control != null)
            {
                MinimumSize = control.MinimumSize + new Size(10, 10);
            }
        }
    }

    /// <summary>
    /// Installed in DockContainer's theme; both overloads return CustomFloatWindow, which the cast
    /// in SetResizeEnabled requires.
    /// </summary>
    internal class CustomFloatWindowFactory : DockPanelExtender.IFloatWindowFactory
    {
        public FloatWindow CreateFloatWindow(DockPanel dockPanel, DockPane pane)
        {
            return new CustomFloatWindow(dockPanel, pane);
        }

        public FloatWindow CreateFloatWindow(DockPanel dockPanel, DockPane pane, Rectangle bounds)
        {
            return new CustomFloatWindow(dockPanel, pane, bounds);
        }
    }
}
