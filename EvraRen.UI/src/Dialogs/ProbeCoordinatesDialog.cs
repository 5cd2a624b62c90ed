using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs;
using EvraRen.Presenter.Dialogs.Views;

namespace EvraRen.UI.Dialogs
{
    /// <summary>
    /// The coordinates (mm) of named point probes: a row per probe, X, Y and Z typed in. A cell left
    /// empty or not a number gives the probe no coordinates.
    /// </summary>
    public class ProbeCoordinatesDialog : Form, IProbeCoordinatesView
    {
        /// <summary>
        /// Rows come only from AddPointProbes and JoinCoordinateData, so the user cannot add or
        /// remove probes.
        /// </summary>
        private readonly DataGridView _grid = new DataGridView
        {
            AllowUserToAddRows = false, AllowUserToDeleteRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, RowHeadersVisible = false
        };

        private Lazy<ProbeCoordinatesPresenter> Presenter;

        public ProbeCoordinatesDialog()
        {
            var resources = new ComponentResourceManager(typeof(ProbeCoordinatesDialog));
            resources.ApplyResources(_grid, "_grid");
            _grid.Columns.Add("Name", resources.GetString("_nameColumn.HeaderText"));
            _grid.Columns.Add("X", resources.GetString("_xColumn.HeaderText"));
            _grid.Columns.Add("Y", resources.GetString("_yColumn.HeaderText"));
            _grid.Columns.Add("Z", resources.GetString("_zColumn.HeaderText"));
            // Names stay fixed because JoinCoordinateData finds rows by name.
            _grid.Columns[0].ReadOnly = true;

            var ok = new Button { DialogResult = DialogResult.OK };
            resources.ApplyResources(ok, "_okBtn");
            var cancel = new Button { DialogResult = DialogResult.Cancel };
            resources.ApplyResources(cancel, "_cancelBtn");
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft };
            resources.ApplyResources(buttons, "flowLayoutPanel1");
            // With right-to-left flow the first control added sits rightmost, so Cancel ends up to
            // the right of OK.
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(_grid);
            Controls.Add(buttons);

            AcceptButton = ok;
            CancelButton = cancel;
            resources.ApplyResources(this, "$this");
            ShowInTaskbar = false;
            // A cell being edited is committed before OK reads the rows.
            FormClosing += (s, e) => _grid.EndEdit();
        }

        #region IProbeCoordinatesView

        public void AddPointProbes(IReadOnlyList<string> names)
        {
            foreach (string name in names)
                _grid.Rows.Add(name, "", "", "");
        }

        public void JoinCoordinateData(NameCoordinatesPair[] data)
        {
            foreach (NameCoordinatesPair pair in data)
            {
                // The first row with the same name is updated. A name not listed yet gets a new
                // row.
                DataGridViewRow row = _grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(item => (string)item.Cells[0].Value == pair.Name)
                                      ?? _grid.Rows[_grid.Rows.Add(pair.Name, "", "", "")];
                // Invalid coordinates become empty cells, and GetCoordinateData reads those back
                // as invalid.
                row.Cells[1].Value = pair.Coordinates.IsValid ? pair.Coordinates.X.ToString() : "";
                row.Cells[2].Value = pair.Coordinates.IsValid ? pair.Coordinates.Y.ToString() : "";
                row.Cells[3].Value = pair.Coordinates.IsValid ? pair.Coordinates.Z.ToString() : "";
            }
        }

        public NameCoordinatesPair[] GetCoordinateData()
        {
            return _grid.Rows.Cast<DataGridViewRow>().Select(row =>
            {
                double x, y, z;
                // The non-short-circuit & runs all three parses, so x, y and z are always
                // assigned. One empty or non-numeric cell makes the whole point invalid. Parsing
                // uses the current culture.
                bool valid = double.TryParse(Convert.ToString(row.Cells[1].Value), out x) & double.TryParse(Convert.ToString(row.Cells[2].Value), out y)
                             & double.TryParse(Convert.ToString(row.Cells[3].Value), out z);
                return new NameCoordinatesPair((string)row.Cells[0].Value, valid ? new DoublePoint(x, y, z) : DoublePoint.Invalid);
            }).ToArray();
        }

        public EnhancedDialogResult ShowModal()
        {
            // The dialog result is passed on by its numeric value.
            return (EnhancedDialogResult)ShowDialog();
        }

        #endregion

        #region IWindowView

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        public void Reinitialize(IPresenterFactory factory)
        {
            // Keeps the coordinates in the scene's CSV file: read when shown, written when closed.
            Presenter = factory.CreatePresenter<ProbeCoordinatesPresenter>();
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

        #endregion
    }
}
