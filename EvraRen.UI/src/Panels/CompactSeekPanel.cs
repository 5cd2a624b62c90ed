/*
 * A slim panel with one RangeSlider that serves as a frame seeker. Moving the slider sends the
 * value to the presenter's SeekToFrame through Link.RunEventHandler. The presenter sets the length
 * and position back through SetFrameSeekerLength and SetFrameSeekerPosition, which run on the link
 * with RunBlocking. Reinitialize must be called before the slider moves, because the handler reads
 * Presenter.Value. The designer code hides and fixes the range ends, so only a single position
 * shows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Specialized slim panel that can be used also on smaller displays
    /// </summary>
    public class CompactSeekPanel : UserControl, ICompactSeekPanelView
    {
        private Lazy<CompactSeekPanelPresenter> Presenter;

        public CompactSeekPanel()
        {
            InitializeComponent();

            // In the designer, Link and Presenter are never set, so the handler is not attached.
            if (this.IsInDesignMode())
                return;

            _seekSlider.ValueChanged += (s, e) => Link.RunEventHandler(() =>
            {
                this.Presenter.Value.SeekToFrame(_seekSlider.Value);
            });
        }

        #region Basic View Implementation

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
            // Always creates a new presenter on each call.
            this.Presenter = factory.CreatePresenter<CompactSeekPanelPresenter>();
        }

        public void ReleaseResources()
        {
            // empty
        }

        bool IView.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        #endregion

        #region ICompactSeekPanelView Implementation

        public void SetFrameSeekerLength(int length)
        {
            Link.RunBlocking(() =>
            {
                // Frame indices run from 0 to length-1; for example, a length of 100 gives a
                // maximum of 99.
                _seekSlider.Max = length - 1;
                // Resets the range end to 0 whenever the length changes.
                _seekSlider.RangeEnd = 0;
            });
        }

        public void SetFrameSeekerPosition(int globalFrameIndex)
        {
            Link.RunBlocking(() =>
            {
                _seekSlider.Value = globalFrameIndex;
            });
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private RangeSlider _seekSlider;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._seekSlider = new RangeSlider();
            this.SuspendLayout();
            // 
            // _seekSlider
            // 
            this._seekSlider.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this._seekSlider.Location = new Point(0, 0);
            this._seekSlider.Name = "_seekSlider";
            this._seekSlider.RangeEnd = 0;
            this._seekSlider.RangeEndFixed = true;
            this._seekSlider.RangeStartFixed = true;
            this._seekSlider.ShowRangeEnd = false;
            this._seekSlider.ShowRangeStart = false;
            this._seekSlider.Size = new Size(160, 32);
            this._seekSlider.SliderMark = null;
            this._seekSlider.SubrangeEnd = 0;
            this._seekSlider.TabIndex = 0;
            // 
            // CompactSeekPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._seekSlider);
            this.Name = "CompactSeekPanel";
            this.Size = new Size(160, 32);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
