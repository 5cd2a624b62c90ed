/*
 * Shows one merged GL canvas panel inside a dockable window and presents it to the presenter layer
 * through IMergedStitchingSceneView. The presenter drives the window through the interface
 * members, and most of them forward straight to the matching Form calls. Keyboard input goes to
 * the panel: Escape on key release calls UncheckRefDataModifiers, and PageUp or PageDown on key
 * press passes -1 or +1 to AdvanceFrame. The constructor builds the controls first and then turns
 * on docking, except in the designer.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows.Views;
using EvraRen.UI.Base.Panels;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Windows
{
    public class MergedStitchingSceneForm : DockableForm, IMergedStitchingSceneView
    {
        #region Designer generated private member variables

        private IContainer components;
        private SaveFileDialog _saveVideoDialog;
        private SaveFileDialog _saveAs;
        private MergedGLCanvasPanel _mergedGLCanvasPanel;

        #endregion

        public MergedStitchingSceneForm()
        {
            InitializeComponent();

            // The designer also runs this constructor, so docking setup is skipped there.
            if (this.IsInDesignMode()) return;

            AllowEndUserDocking = true;
        }

        /// <summary>
        /// Set the form's title bar text.  Note that the setter is thread safe.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            // The lambda assigns base.Text rather than this.Text, so the marshalled call does not
            // re-enter this override and marshal again.
            set { this.InvokeIfRequired(() => base.Text = value); }
        }


        /// <summary>
        /// These key handlers see keys even while the canvas panel has focus, because
        /// InitializeComponent sets KeyPreview to true.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            if (e.KeyCode == Keys.Escape)
                _mergedGLCanvasPanel.UncheckRefDataModifiers();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.KeyCode == Keys.PageUp)
            {
                _mergedGLCanvasPanel.AdvanceFrame(-1);
            }
            else if (e.KeyCode == Keys.PageDown)
            {
                _mergedGLCanvasPanel.AdvanceFrame(1);
            }
        }

        #region Interface IWindowView 

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        public bool CloseNotHide { get; set; }

        /// <summary>
        /// Nothing is rebuilt here, so presenter factory changes have no effect on this window.
        /// </summary>
        public void Reinitialize(IPresenterFactory factory)
        {
        }

        public void ReleaseResources()
        {
        }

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

        #region Interface IDockableWindowView

        public void ShowDocked(IDockContainer parentWhereWindowWillBeDocked)
        {
            // The cast throws InvalidCastException if the container's DockContainer is some other
            // type.
            Show((DockContainer)parentWhereWindowWillBeDocked.DockContainer);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The container is released only on explicit disposal, while base.Dispose runs in both
        /// cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// ApplyResources takes layout and text values from the form's resource file, and
        /// ResumeLayout(false) ends the batch without forcing an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergedStitchingSceneForm));
            this._saveVideoDialog = new System.Windows.Forms.SaveFileDialog();
            this._saveAs = new System.Windows.Forms.SaveFileDialog();
            this._mergedGLCanvasPanel = new EvraRen.UI.Base.Panels.MergedGLCanvasPanel();
            this.SuspendLayout();
            // 
            // _saveVideoDialog
            // 
            this._saveVideoDialog.DefaultExt = "avi";
            resources.ApplyResources(this._saveVideoDialog, "_saveVideoDialog");
            // 
            // _saveAs
            // 
            this._saveAs.DefaultExt = "png";
            this._saveAs.RestoreDirectory = true;
            // 
            // _mergedGLCanvasPanel
            // 
            resources.ApplyResources(this._mergedGLCanvasPanel, "_mergedGLCanvasPanel");
            this._mergedGLCanvasPanel.Id = null;
            this._mergedGLCanvasPanel.Link = null;
            this._mergedGLCanvasPanel.Name = "_mergedGLCanvasPanel";
            this._mergedGLCanvasPanel.VetoWindowClose = false;
            // 
            // MergedStitchingSceneForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._mergedGLCanvasPanel);
            this.KeyPreview = true;
            this.Name = "MergedStitchingSceneForm";
            this.ResumeLayout(false);

        }
    }
}
