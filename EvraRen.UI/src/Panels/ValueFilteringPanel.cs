/*
 * Shows the value filters as a checked list and turns list and button actions into calls on a
 * ValueFilteringPresenter, while the presenter pushes the current filter list back through
 * UpdateFilterList. The presenter is a Lazy obtained in Reinitialize, and every handler runs
 * through Link, so both Reinitialize and Link must be set before the first UI event. Add and Edit
 * open a ValueFilterSettingsDialog seeded with the existing filter names and available data
 * series, and Delete asks for confirmation first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvraRen.Domain.Computation.Filtering;
using EvraRen.UI.Dialogs;
using EvraRen.UI.Properties;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Displays and manages settings for value filtering of the live test measurements.
    /// </summary>
    public class ValueFilteringPanel : UserControl, IValueFilteringView
    {
        #region Private Members

        /// <summary>
        /// Set by Reinitialize; handlers read Presenter.Value, which creates the presenter on first
        /// access.
        /// </summary>
        private Lazy<ValueFilteringPresenter> Presenter;
        private IContainer components;
        private Label _title;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckedListBox _activeFilters;
        private Button _delete;
        private Button _edit;
        private Button _add;

        #endregion

        public ValueFilteringPanel()
        {
            // Events are wired only at run time, so a designer-hosted instance never calls into
            // Link or Presenter.
            InitializeComponent();
            if (FormExtensions.IsInDesignMode())
                return;
            RegisterUIEvents();
        }
        #region IValueFilteringView Members

        public void UpdateFilterList(IReadOnlyList<ValueFilter> filters)
        {
            Link.RunBlocking(() =>
            {
                _activeFilters.DataSource = filters;
                // Check states are applied by index after binding, so list item i must be
                // filters[i]; each SetItemChecked raises ItemCheck and so reaches
                // ListBox_ItemCheck.
                for (int i = 0; i < filters.Count; i++)
                    _activeFilters.SetItemChecked(i, filters[i].IsActive);
                // Sizes the list to fit every item plus padding and a scrollbar, e.g. 4 items at
                // ItemHeight 13 give 52 + 15 + the scrollbar height.
                _activeFilters.Height = (_activeFilters.Items.Count*_activeFilters.ItemHeight)
                                        + 15 + SystemInformation.HorizontalScrollBarHeight;
            });
        }

        #endregion

        private void RegisterUIEvents()
        {
            _activeFilters.ItemCheck += ListBox_ItemCheck;
            _add.Click += AddFilter_Click;
            _edit.Click += EditFilter_Click;
            _delete.Click += DeleteFilter_Click;
        }

        #region IPanelView Members
        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        /// <summary>
        /// Explicit implementation that forwards to the control's own Enabled property.
        /// </summary>
        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<ValueFilteringPresenter>();
        }

        public void ReleaseResources()
        {
            // No resources to release
        }
        #endregion
        #region UI events

        private void ListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the state changes, so NewValue, not the current checked
            // state, gives the new state; the filter is identified to the presenter by its display
            // text.
            Link.RunEventHandler(() =>
                Presenter.Value.SetValueFilterActive(_activeFilters.Items[e.Index].ToString(),
                                                     e.NewValue == CheckState.Checked));
        }
        private void AddFilter_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() => 
            {
                // Existing names and data series are fetched fresh on each click and handed to the
                // dialog; only an OK result adds the filter, and the dialog is disposed either
                // way.
                string[] existingFilterNames = Presenter.Value.GetExistingFilterNames();
                var availableGraphDataSeries = Presenter.Value.GetAvailableDataSeries();
                using (var dlg = new ValueFilterSettingsDialog(existingFilterNames, availableGraphDataSeries))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                        Presenter.Value.AddValueFilter(dlg.Filter);
                }
            });
        }

        private void EditFilter_Click(object sender, EventArgs e)
        {
            // Read outside RunEventHandler; no selection, or a selected item that is not a
            // ValueFilter, makes the click do nothing.
            var oldFilter = _activeFilters.SelectedItem as ValueFilter;
            if (oldFilter == null) return;

            Link.RunEventHandler(() =>
            {
                string[] existingFilterNames = Presenter.Value.GetExistingFilterNames();
                var availableGraphDataSeries = Presenter.Value.GetAvailableDataSeries();
                using (var dlg = new ValueFilterSettingsDialog(existingFilterNames, availableGraphDataSeries))
                {
                    // Preloads the dialog with the selected filter; on OK the presenter gets both
                    // the old and the edited filter.
                    dlg.Filter = oldFilter;

                    if (dlg.ShowDialog() == DialogResult.OK)
                        Presenter.Value.UpdateValueFilter(oldFilter, dlg.Filter);
                }
            });
        }

        private void DeleteFilter_Click(object sender, EventArgs e)
        {
            var filter = _activeFilters.SelectedItem as ValueFilter;
            if (filter == null) return;

            Link.RunEventHandler(() =>
            {
                // Deletes only on a Yes answer to the confirmation box.
                if (MessageBox.Show(UiStrings.deleteFilterQuestion, UiStrings.deleteFilter, MessageBoxButtons.YesNo) ==
                    DialogResult.Yes)
                    Presenter.Value.DeleteValueFilter(filter);
            });
        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValueFilteringPanel));
			this._title = new System.Windows.Forms.Label();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this._activeFilters = new System.Windows.Forms.CheckedListBox();
			this._delete = new System.Windows.Forms.Button();
			this._edit = new System.Windows.Forms.Button();
			this._add = new System.Windows.Forms.Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _title
			// 
			resources.ApplyResources(this._title, "_title");
			this.tableLayoutPanel1.SetColumnSpan(this._title, 3);
			this._title.Name = "_title";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this._activeFilters, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this._delete, 2, 2);
			this.tableLayoutPanel1.Controls.Add(this._edit, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this._add, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this._title, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// _activeFilters
			// 
			this.tableLayoutPanel1.SetColumnSpan(this._activeFilters, 3);
			resources.ApplyResources(this._activeFilters, "_activeFilters");
			this._activeFilters.FormattingEnabled = true;
			this._activeFilters.Name = "_activeFilters";
			// 
			// _delete
			// 
			resources.ApplyResources(this._delete, "_delete");
			this._delete.Name = "_delete";
			this._delete.UseVisualStyleBackColor = true;
			// 
			// _edit
			// 
			resources.ApplyResources(this._edit, "_edit");
			this._edit.Name = "_edit";
			this._edit.UseVisualStyleBackColor = true;
			// 
			// _add
			// 
			resources.ApplyResources(this._add, "_add");
			this._add.Name = "_add";
			this._add.UseVisualStyleBackColor = true;
			// 
			// ValueFilteringPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "ValueFilteringPanel";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
    }
}
