/*
 * The main window of a system selection guide: the user picks a hardware system on one tab and
 * software modules on another, the bottom strip shows both choices, and a button copies a text
 * summary of them to the clipboard. When the hardware page changes, the selected system is mapped
 * to an HwSystemType and pushed into the software control before the strip is rebuilt. A change in
 * the software selection only rebuilds the strip. The copy handler reads both selections again
 * rather than keeping any state, so the form holds no selection of its own beyond its child
 * controls.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using EvraRen.SSG.Properties;
using EvraRen.SSG.Controls;
using EvraRen.SSG.Hw;
using EvraRen.SSG.Sw;
using EvraRen.Utilities;

#endregion

namespace EvraRen.SSG
{
    public class MainForm : Form
    {
        public MainForm()
        {
            // Must run first: every field used below is null until the designer code creates it.
            InitializeComponent();

            // Assigned after InitializeComponent, so it replaces the designer's title.
            Text = GetTitle();
            // Runs before the handlers are attached, so the button starts disabled even though the
            // designer colours it green.
            UpdateUiControls();
            this._hwSelectionControl.SelectedPageChanged += HwSelectionControl_SelectedPageChanged;
            this._hwSelectionControl.Finished += HwSelectionControl_Finished;
            this._swSelectionControl.SelectionChanged += SwSelectionControl_SelectionChanged;
            this._copyToClipboard.Click += CopyToClipboard_Click;
        }

        #region Properties

        /// <summary>
        /// Sealed, so the constructor's assignment of Text cannot dispatch into a derived override;
        /// hidden from the designer and editor.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        #endregion

        private static string GetTitle()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("EvraRen [{0}.{1} rev.{2}]: System Selection Guide", version.Major, version.Minor,
                version.Revision);
        }

        private static HwSystemType MapHwConfigToSwSystemType(SelectedSystemInfo hwSystemInfo)
        {
            // With no complete hardware selection, the software side is given None.
            if (hwSystemInfo == null) return HwSystemType.None;

            switch (hwSystemInfo.CameraLayout.Kind)
            {
                case CameraLayout.LayoutKind.SingleCamera:
                    // Only the first camera is consulted: a combinable single camera counts as
                    // SingleMcrBfly, otherwise as Mevix.
                    return hwSystemInfo.CameraLayout.Cameras[0].Applicability.IsSystemCombinable ?
                        HwSystemType.SingleMcrBfly : HwSystemType.Mevix;
                // All three multi-camera layouts share one software system type, whatever their
                // cameras are.
                case CameraLayout.LayoutKind.ExtendedFieldOfView:
                case CameraLayout.LayoutKind.SmallDeformationsNonOverlapping:
                case CameraLayout.LayoutKind.LargeDeformationsOverlapping:
                    return HwSystemType.CombinedMcrBfly;
                default:
                    // Any layout kind not listed here throws, so a new kind must be mapped before
                    // it can be selected.
                    throw new InvalidEnumArgumentException();
            }
        }

        private void UpdateUiControls()
        {
            // A null result means no complete hardware system; the button, the hardware panel and
            // the copy handler all treat it so.
            var hwSystemInfo = this._hwSelectionControl.TryGetSelectedSystemInfo();
            var swModules = this._swSelectionControl.GetSwModules();
            // The copy button is enabled only when both a hardware system and at least one module
            // are chosen; CopyToClipboard_Click relies on this.
            bool isFineSelection = hwSystemInfo != null && swModules != SwModule.None;

            this._copyToClipboard.BackColor = isFineSelection ? Color.LightGreen : SystemColors.Control;
            this._copyToClipboard.Enabled = isFineSelection;

            // Both panels are rebuilt from scratch on every change, so layout is held off until
            // all labels are in place.
            this.SuspendLayout();
            this._flowLayoutForHwSystems.Controls.Clear();
            this._flowLayoutForSwModules.Controls.Clear();
            // With nothing selected the panel stays empty after the Clear above, and
            // StretchChildren is not called.
            if (hwSystemInfo != null)
            {
                foreach (CameraSystem cs in hwSystemInfo.CameraLayout.Cameras)
                {
                    // One label per camera, in the layout's camera order.
                    this._flowLayoutForHwSystems.Controls.Add(new BoldLabelControl {Text = cs.Name});
                }
                this._flowLayoutForHwSystems.StretchChildren();
            }
            if (swModules != SwModule.None)
            {
                // Each set flag becomes one label showing its description text.
                foreach (string s in swModules.EnumerateFlags(true).Select(item => item.GetDescription()))
                {
                    this._flowLayoutForSwModules.Controls.Add(new BoldLabelControl {Text = s});
                }
                this._flowLayoutForSwModules.StretchChildren();
            }
            // Without an argument, the pending layout is performed now, so the new labels are
            // placed at once.
            this.ResumeLayout();
        }

        private void HwSelectionControl_SelectedPageChanged(object sender, EventArgs e)
        {
            // The hardware type is pushed to the software control first, so the modules read by
            // UpdateUiControls are those after the new type has been applied.
            HwSystemType swSystemType = MapHwConfigToSwSystemType(this._hwSelectionControl.TryGetSelectedSystemInfo());
            this._swSelectionControl.SetHwSystemType(swSystemType);
            UpdateUiControls();
        }

        private void HwSelectionControl_Finished(object sender, EventArgs e)
        {
            // Only switches the visible tab; the bottom strip and the button are updated by the
            // selection events, not here.
            this._tabControl.SelectedTab = this._tabPageSwSelection;
        }

        private void SwSelectionControl_SelectionChanged(object sender, EventArgs e)
        {
            UpdateUiControls();
        }

        private void CopyToClipboard_Click(object sender, EventArgs e)
        {
            // Read again at click time, so the summary matches what the strip shows at that
            // moment.
            SelectedSystemInfo hwSystemInfo = this._hwSelectionControl.TryGetSelectedSystemInfo();
            if (hwSystemInfo == null)
            {
                // Reached only if the click arrives while the button's enabling rule does not
                // hold.
                throw new InvalidOperationException("Exactly one fully compliant system must be selected.");
            }
            SwModule swModules = this._swSelectionControl.GetSwModules();
            if (swModules == SwModule.None)
            {
                throw new InvalidOperationException("SW modules must be specified.");
            }

            StringBuilder result = new StringBuilder();
            // The summary has four sections separated by blank lines: standard and grade, scene,
            // hardware system with its working distance, and software modules.
            result.AppendLine("[Norm and Grade] " + hwSystemInfo.Standard.ToStringExtended());
            result.AppendLine();
            result.AppendLine(" === Scene === ");
            result.AppendLine(hwSystemInfo.AlignedScene.ToString());
            result.AppendLine();
            result.AppendLine(" === HW System ===");
            result.AppendLine(hwSystemInfo.CameraLayout.ToStringWithAdditionalInfo(hwSystemInfo.WorkingDistanceMm));
            result.AppendLine();
            // All modules go on one line, separated by tabs.
            result.AppendLine("[SW Modules] " + String.Join("\t", swModules.EnumerateFlags(true)
                .Select(module => ((Enum) module).GetDescription())));
            result.AppendLine();
            // The dashed line closes the entry, so several pasted summaries stay apart.
            result.AppendLine(" -----------------------------------------------------------------------------");
            
            // Needs an STA thread, which Main provides.
            Clipboard.SetText(result.ToString());
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private System.Windows.Forms.TabPage _tabPageIntro;
        private System.Windows.Forms.TabPage _tabPageHwSelection;
        /// <summary>
        /// Holds the introduction, hardware and software pages in that order;
        /// HwSelectionControl_Finished moves it to the software page.
        /// </summary>
        private EvraRen.SSG.Controls.HorizontalTabControl _tabControl;
        private System.Windows.Forms.TabPage _tabPageSwSelection;
        private EvraRen.SSG.Sw.SwSelectionControl _swSelectionControl;
        private EvraRen.SSG.Hw.HwSelectionControl _hwSelectionControl;
        /// <summary>
        /// The designer makes it green and enabled, but UpdateUiControls sets both its colour and
        /// its enabled state from the current selection.
        /// </summary>
        private System.Windows.Forms.Button _copyToClipboard;
        private EvraRen.SSG.Controls.StretchFlowLayoutPanel _flowLayoutForSwModules;
        private EvraRen.SSG.Controls.StretchFlowLayoutPanel _flowLayoutForHwSystems;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
        protected override void Dispose(bool disposing)
        {
            // The InitializeComponent shown never assigns components, so it stays null and only
            // the base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this._tabControl = new EvraRen.SSG.Controls.HorizontalTabControl();
            this._tabPageIntro = new System.Windows.Forms.TabPage();
            this._tabPageHwSelection = new System.Windows.Forms.TabPage();
            this._hwSelectionControl = new EvraRen.SSG.Hw.HwSelectionControl();
            this._tabPageSwSelection = new System.Windows.Forms.TabPage();
            this._swSelectionControl = new EvraRen.SSG.Sw.SwSelectionControl();
            this._flowLayoutForSwModules = new EvraRen.SSG.Controls.StretchFlowLayoutPanel();
            this._flowLayoutForHwSystems = new EvraRen.SSG.Controls.StretchFlowLayoutPanel();
            this._copyToClipboard = new System.Windows.Forms.Button();
            System.Windows.Forms.PictureBox _evraRenLogo;
            System.Windows.Forms.Label label18;
            System.Windows.Forms.Label label1;
            System.Windows.Forms.Label label2;
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
            _evraRenLogo = new System.Windows.Forms.PictureBox();
            label18 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(_evraRenLogo)).BeginInit();
            tableLayoutPanel.SuspendLayout();
            this._tabControl.SuspendLayout();
            this._tabPageIntro.SuspendLayout();
            this._tabPageHwSelection.SuspendLayout();
            this._tabPageSwSelection.SuspendLayout();
            this.SuspendLayout();
            // 
            // _evraRenLogo
            // 
            _evraRenLogo.Dock = System.Windows.Forms.DockStyle.Fill;
            _evraRenLogo.Image = global::EvraRen.SSG.Properties.Resources.EvraRen_Logo;
            _evraRenLogo.Location = new System.Drawing.Point(15, 122);
            _evraRenLogo.Name = "_evraRenLogo";
            _evraRenLogo.Size = new System.Drawing.Size(628, 213);
            _evraRenLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            _evraRenLogo.TabIndex = 24;
            _evraRenLogo.TabStop = false;
            // 
            // label18
            // 
            label18.BackColor = System.Drawing.SystemColors.Info;
            label18.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            label18.Dock = System.Windows.Forms.DockStyle.Top;
            label18.Location = new System.Drawing.Point(15, 15);
            label18.Margin = new System.Windows.Forms.Padding(0);
            label18.Name = "label18";
            label18.Size = new System.Drawing.Size(628, 107);
            label18.TabIndex = 23;
            label18.Text = resources.GetString("label18.Text");
            label18.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            label1.ForeColor = System.Drawing.SystemColors.HotTrack;
            label1.Location = new System.Drawing.Point(295, 401);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(113, 20);
            label1.TabIndex = 7;
            label1.Text = "Selected SW";
            // 
            // label2
            // 
            label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            label2.ForeColor = System.Drawing.SystemColors.HotTrack;
            label2.Location = new System.Drawing.Point(8, 401);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(114, 20);
            label2.TabIndex = 9;
            label2.Text = "Selected HW";
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.ColumnCount = 3;
            tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            tableLayoutPanel.Controls.Add(this._tabControl, 0, 0);
            tableLayoutPanel.Controls.Add(this._flowLayoutForSwModules, 1, 2);
            tableLayoutPanel.Controls.Add(this._flowLayoutForHwSystems, 0, 2);
            tableLayoutPanel.Controls.Add(label2, 0, 1);
            tableLayoutPanel.Controls.Add(label1, 1, 1);
            tableLayoutPanel.Controls.Add(this._copyToClipboard, 2, 1);
            tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel.Name = "tableLayoutPanel1";
            tableLayoutPanel.Padding = new System.Windows.Forms.Padding(5);
            tableLayoutPanel.RowCount = 3;
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 85F));
            tableLayoutPanel.Size = new System.Drawing.Size(684, 511);
            tableLayoutPanel.TabIndex = 10;
            // 
            // _tabControl
            // 
            this._tabControl.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            tableLayoutPanel.SetColumnSpan(this._tabControl, 3);
            this._tabControl.Controls.Add(this._tabPageIntro);
            this._tabControl.Controls.Add(this._tabPageHwSelection);
            this._tabControl.Controls.Add(this._tabPageSwSelection);
            this._tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this._tabControl.ItemSize = new System.Drawing.Size(140, 30);
            this._tabControl.Location = new System.Drawing.Point(8, 8);
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            this._tabControl.Size = new System.Drawing.Size(668, 390);
            this._tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this._tabControl.TabIndex = 0;
            // 
            // _tabPageIntro
            // 
            this._tabPageIntro.BackColor = System.Drawing.SystemColors.Window;
            this._tabPageIntro.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._tabPageIntro.Controls.Add(_evraRenLogo);
            this._tabPageIntro.Controls.Add(label18);
            this._tabPageIntro.Location = new System.Drawing.Point(4, 34);
            this._tabPageIntro.Margin = new System.Windows.Forms.Padding(0);
            this._tabPageIntro.Name = "_tabPageIntro";
            this._tabPageIntro.Padding = new System.Windows.Forms.Padding(15);
            this._tabPageIntro.Size = new System.Drawing.Size(660, 352);
            this._tabPageIntro.TabIndex = 0;
            this._tabPageIntro.Text = "Introduction";
            // 
            // _tabPageHwSelection
            // 
            this._tabPageHwSelection.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._tabPageHwSelection.Controls.Add(this._hwSelectionControl);
            this._tabPageHwSelection.Location = new System.Drawing.Point(4, 34);
            this._tabPageHwSelection.Name = "_tabPageHwSelection";
            this._tabPageHwSelection.Padding = new System.Windows.Forms.Padding(3);
            this._tabPageHwSelection.Size = new System.Drawing.Size(660, 352);
            this._tabPageHwSelection.TabIndex = 1;
            this._tabPageHwSelection.Text = "HW Selection";
            this._tabPageHwSelection.UseVisualStyleBackColor = true;
            // 
            // _hwSelectionControl
            // 
            this._hwSelectionControl.BackColor = System.Drawing.Color.White;
            this._hwSelectionControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._hwSelectionControl.Location = new System.Drawing.Point(3, 3);
            this._hwSelectionControl.Name = "_hwSelectionControl";
            this._hwSelectionControl.Size = new System.Drawing.Size(652, 344);
            this._hwSelectionControl.TabIndex = 0;
            // 
            // _tabPageSwSelection
            // 
            this._tabPageSwSelection.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._tabPageSwSelection.Controls.Add(this._swSelectionControl);
            this._tabPageSwSelection.Location = new System.Drawing.Point(4, 34);
            this._tabPageSwSelection.Name = "_tabPageSwSelection";
            this._tabPageSwSelection.Padding = new System.Windows.Forms.Padding(3);
            this._tabPageSwSelection.Size = new System.Drawing.Size(660, 352);
            this._tabPageSwSelection.TabIndex = 2;
            this._tabPageSwSelection.Text = "SW Selection";
            this._tabPageSwSelection.UseVisualStyleBackColor = true;
            // 
            // _swSelectionControl
            // 
            this._swSelectionControl.BackColor = System.Drawing.SystemColors.Window;
            this._swSelectionControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._swSelectionControl.Location = new System.Drawing.Point(3, 3);
            this._swSelectionControl.Name = "_swSelectionControl";
            this._swSelectionControl.Size = new System.Drawing.Size(652, 344);
            this._swSelectionControl.TabIndex = 0;
            // 
            // _flowLayoutForSwModules
            // 
            this._flowLayoutForSwModules.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._flowLayoutForSwModules.Dock = System.Windows.Forms.DockStyle.Fill;
            this._flowLayoutForSwModules.Location = new System.Drawing.Point(295, 424);
            this._flowLayoutForSwModules.Name = "_flowLayoutForSwModules";
            this._flowLayoutForSwModules.Padding = new System.Windows.Forms.Padding(3);
            this._flowLayoutForSwModules.Size = new System.Drawing.Size(281, 79);
            this._flowLayoutForSwModules.TabIndex = 6;
            // 
            // _flowLayoutForHwSystems
            // 
            this._flowLayoutForHwSystems.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._flowLayoutForHwSystems.Dock = System.Windows.Forms.DockStyle.Fill;
            this._flowLayoutForHwSystems.Location = new System.Drawing.Point(8, 424);
            this._flowLayoutForHwSystems.Name = "_flowLayoutForHwSystems";
            this._flowLayoutForHwSystems.Padding = new System.Windows.Forms.Padding(3);
            this._flowLayoutForHwSystems.Size = new System.Drawing.Size(281, 79);
            this._flowLayoutForHwSystems.TabIndex = 8;
            // 
            // _copyToClipboard
            // 
            this._copyToClipboard.AutoSize = true;
            this._copyToClipboard.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._copyToClipboard.BackColor = System.Drawing.Color.LightGreen;
            this._copyToClipboard.Dock = System.Windows.Forms.DockStyle.Fill;
            this._copyToClipboard.Location = new System.Drawing.Point(582, 404);
            this._copyToClipboard.Name = "_copyToClipboard";
            tableLayoutPanel.SetRowSpan(this._copyToClipboard, 2);
            this._copyToClipboard.Size = new System.Drawing.Size(94, 99);
            this._copyToClipboard.TabIndex = 1;
            this._copyToClipboard.Text = "Copy To Clipboard";
            this._copyToClipboard.UseVisualStyleBackColor = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 511);
            this.Controls.Add(tableLayoutPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(700, 550);
            this.Name = "MainForm";
            this.Text = "EvraRen: SSG";
            ((System.ComponentModel.ISupportInitialize)(_evraRenLogo)).EndInit();
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            this._tabControl.ResumeLayout(false);
            this._tabPageIntro.ResumeLayout(false);
            this._tabPageHwSelection.ResumeLayout(false);
            this._tabPageSwSelection.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
