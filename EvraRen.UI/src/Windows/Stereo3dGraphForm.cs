/*
 * Shows a Graph3DPanel inside a dockable window and presents it to the presenter layer through
 * IStereo3dGraphView. It handles no keys. Like the merged scene form, most interface members
 * forward to the matching Form calls, and Reinitialize and ReleaseResources do nothing. The
 * constructor builds the panel first and turns on docking only outside the designer.
 */
using System;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows.Views;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Windows
{
    public class Stereo3dGraphForm : DockableForm, IStereo3dGraphView
    {
        #region Designer generated private member variables

        private System.ComponentModel.IContainer components;

        #endregion

        public Stereo3dGraphForm()
        {
            InitializeComponent();

            // The designer runs this constructor too, so docking is left off there.
            if (this.IsInDesignMode()) return;

            AllowEndUserDocking = true;
        }

        /// <summary>
        /// Set the form's title bar text.  Note that the setter is thread safe.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            // Assigning base.Text keeps the marshalled call from coming back through this
            // override.
            set { this.InvokeIfRequired(() => base.Text = value); }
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
            // The cast throws InvalidCastException if the container's DockContainer is not a
            // DockContainer.
            Show((DockContainer)parentWhereWindowWillBeDocked.DockContainer);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the container is released here, and only when disposing is true; base.Dispose
        /// always runs last.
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
        /// The panel is a local, so the form keeps no field for it and reaches it only through its
        /// Controls collection, which the base control disposes with the form.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Stereo3dGraphForm));
            var graph3DPanel1 = new EvraRen.UI.Panels.Graph3DPanel();
            this.SuspendLayout();
            // 
            // _graph3DPanel
            // 
            resources.ApplyResources(graph3DPanel1, "_graph3DPanel");
            graph3DPanel1.Id = null;
            graph3DPanel1.Link = null;
            graph3DPanel1.Name = "_graph3DPanel";
            graph3DPanel1.VetoWindowClose = false;
            // 
            // Stereo3dGraphForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(graph3DPanel1);
            this.Name = "Stereo3dGraphForm";
            this.ResumeLayout(false);

        }
    }
}
