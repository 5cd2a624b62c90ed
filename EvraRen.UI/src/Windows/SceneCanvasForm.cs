/*
 * Shows one camera's canvas panel as a dockable window and handles frame-stepping and Escape keys
 * at the form level. The window-view members mostly forward to the form's own methods. ShowDocked
 * builds the title from Id before docking, so Id must be set before that call.
 */
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows.Views;
using EvraRen.UI.Controls;
using EvraRen.UI.Panels;
using EvraRen.UI.Properties;

namespace EvraRen.UI.Windows
{
    /// <summary>
    /// One camera's canvas with its tools, docked in the scene window.
    /// </summary>
    public class SceneCanvasForm : DockableForm, ISceneCanvasView
    {
        private readonly GLCanvasWithToolsPanel _canvasPanel;

        public SceneCanvasForm()
        {
            _canvasPanel = new GLCanvasWithToolsPanel { Dock = DockStyle.Fill, Name = "_canvasPanel" };
            Controls.Add(_canvasPanel);
            // Lets OnKeyDown and OnKeyUp below receive keys before the focused child control does,
            // so Page Up, Page Down and Escape still work while the canvas has focus.
            KeyPreview = true;
            CloseButtonVisible = false;
        }

        /// <summary>
        /// Set the form's title bar text.  Note that the setter is thread safe.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set { this.InvokeIfRequired(() => base.Text = value); }
        }

        /// <summary>
        /// As in the merged canvas window: Escape drops the reference data modifiers, Page Up and
        /// Page Down step a frame back and forward.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode == Keys.Escape)
                _canvasPanel.UncheckRefDataModifiers();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.PageUp)
                _canvasPanel.AdvanceFrame(-1);
            else if (e.KeyCode == Keys.PageDown)
                _canvasPanel.AdvanceFrame(1);
        }

        #region Interface IWindowView

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
        }

        public void ReleaseResources()
        {
        }

        /// <summary>
        /// These are explicit implementations because the interface members share names with the
        /// Form's own members; each one forwards to the matching Form member.
        /// </summary>
        void IWindowView.Close()
        {
            Close();
        }

        void IWindowView.Hide()
        {
            Hide();
        }

        void IWindowView.Activate()
        {
            Activate();
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion

        public void ShowDocked(IDockContainer parentWhereWindowWillBeDocked)
        {
            // Mono gets one title. Stereo picks the left title for CamStorageIndex 0 and the right
            // title otherwise. Any other scene type gets the stitched title for index 0; otherwise
            // cameraStr is followed by the index, so index 3 gives cameraStr plus " 3".
            Text = Id.SceneType == SceneGroupConfigType.Mono ? UiStrings.masterCameraMonoTitle
                : Id.SceneType == SceneGroupConfigType.Stereo ? (Id.CamStorageIndex == 0 ? UiStrings.masterCameraStereoTitleLeft : UiStrings.masterCameraStereoTitleRight)
                : Id.CamStorageIndex == 0 ? UiStrings.masterCameraStitchedMonoTitle : UiStrings.cameraStr + " " + Id.CamStorageIndex;
            // The container's DockContainer must be a DockContainer instance, or the cast throws
            // InvalidCastException.
            Show((DockContainer)parentWhereWindowWillBeDocked.DockContainer);
        }
    }
}
