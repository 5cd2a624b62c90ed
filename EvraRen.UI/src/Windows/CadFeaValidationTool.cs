/*
 * Hosts a window that lays a model imported from an .stl, .csv or .vtk file over a computed
 * polygon in an OpenGL canvas, and lets the user move the import and compare the two. The
 * presenter pushes data in through the view methods: the computed polygon sits at index 0 of the
 * components overlay and the imported one at index 1. User edits flow back through event handlers,
 * which change the overlay, redraw the canvas and store the new pose on the presenter. After every
 * pose change the imported node positions are sent back to the presenter. Reinitialize must run
 * before any handler reads Presenter.Value.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using EvraRen.UI.Base;
using OpenGLCanvas3DLib;
using OpenGLCanvas3DProps.Components;
using OpenGLCanvas3DProps.HUDs;
using OpenGLCanvas3DProps.Overlays;
using OpenGLCanvasBase;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using System.Drawing;
using EvraRen.UI.Controls;
using EvraRen.Utilities;
using EvraRen.UI.Dialogs;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.UI.Windows
{
    public partial class CadFeaValidationTool : Form, ICadFeaValidationToolView
    {
        /// <summary>
        /// Fixed slots in _componentsOverlay.InnerPolys: the computed polygon at 0 and the imported
        /// one at 1. AddOrModify fills them by index, so AlignCentersBtn_Click takes a count of 1
        /// or less to mean that nothing has been imported yet.
        /// </summary>
        private const int ComputedInnerPolygonIndex = 0;
        private const int ImportedInnerPolygonIndex = 1;

        /// <summary>
        /// These overlays are created only outside design mode, so they stay null when the designer
        /// builds the form.
        /// </summary>
        private readonly ComponentsOverlay _componentsOverlay;
        private readonly ColorScaleHud _computedColorScaleHud;
        private readonly ColorScaleHud _importedColorScaleHud;

        /// <summary>
        /// Remembered from the last SetImportedPolygon call so that UpdateValues can pick the right
        /// plain or value-mapped appearance for the imported polygon.
        /// </summary>
        private bool _importedIndicesPresent;
        private bool _importedValuesPresent;
        /// <summary>
        /// Assigned by Reinitialize; the presenter is only resolved on the first access to Value.
        /// </summary>
        private Lazy<CadFeaValidationPresenter> Presenter;

        public CadFeaValidationTool()
        {
            InitializeComponent();

            // The designer cannot create a GL context, so it skips the canvas setup, overlay
            // creation and event wiring.
            if (FormExtensions.IsInDesignMode())
            {
                return;
            }

            var settings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            _openGLCanvas3D.InitGL(settings.DebuggingParameters.UseOpenGlDebugContext);
            // With auto-refresh off, redraws happen only through the explicit RefreshWindow calls
            // in this class and in the PropertyChanged handler.
            _openGLCanvas3D.AutoRefresh = false;

            var axesOverlay = new AxesOverlay(_openGLCanvas3D, false)
            {
                AxisLineColor = Color.DarkSlateGray,
                TextColor = Color.Black
            };
            _openGLCanvas3D.RegisterOverlay(axesOverlay);

            _componentsOverlay = new ComponentsOverlay(_openGLCanvas3D, false);
            _openGLCanvas3D.RegisterOverlay(_componentsOverlay);

            // One color scale HUD per polygon. Both share one texture from SetColorScheme but keep
            // their own min, max and title.
            _computedColorScaleHud = new ColorScaleHud(_openGLCanvas3D, false);
            _openGLCanvas3D.RegisterOverlay(_computedColorScaleHud);

            // The imported-values scale is anchored at the top and stays hidden until an import
            // brings values (see SetImportedPolygon).
            _importedColorScaleHud = new ColorScaleHud(_openGLCanvas3D, false)
            {
                Anchor = AnchorStyles.Top,
                Visible = false
            };
            _openGLCanvas3D.RegisterOverlay(_importedColorScaleHud);

            _openGLCanvas3D.RegisterEvents();
            _openGLCanvas3D.ResetView();

            RegisterUIEvents();
        }

        public EnhancedDialogResult ShowModal()
        {
            // Casts the WinForms DialogResult straight to the enum value with the same number.
            return (EnhancedDialogResult)ShowDialog();
        }

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
            // Reuses a presenter the factory already holds and only falls back to creating one
            // when GetPresenter returns null.
            Presenter = factory.GetPresenter<CadFeaValidationPresenter>() ?? factory.CreatePresenter<CadFeaValidationPresenter>();
        }

        public void ReleaseResources()
        {
            _openGLCanvas3D.Dispose();
        }

        private void RegisterUIEvents()
        {
            _importBtn.Click += ImportBtn_Click;

            _exportComparisonBtn.Click += ExportComparisonBtn_Click;
            _fillCadModelChb.CheckedChanged += FillCadModelChb_CheckedChanged;
            _compareGeometryChb.CheckedChanged += CompareGeometryChb_CheckedChanged;
            _compareValuesChb.CheckedChanged += CompareValuesChb_CheckedChanged;

            // All three translation boxes share one handler, which reads all three values, so a
            // change on any axis reapplies the full translation.
            _transXNum.ValueChanged += TranslationNumeric_ValueChanged;
            _transYNum.ValueChanged += TranslationNumeric_ValueChanged;
            _transZNum.ValueChanged += TranslationNumeric_ValueChanged;
            _alignCentersBtn.Click += AlignCentersBtn_Click;

            _rotXNum.ValueChanged += RotationNumeric_ValueChanged;
            _rotYNum.ValueChanged += RotationNumeric_ValueChanged;
            _rotZNum.ValueChanged += RotationNumeric_ValueChanged;

            _flipChb.CheckedChanged += FlipChb_CheckedChanged;

            // Any property change on the canvas triggers a redraw, because auto-refresh was turned
            // off in the constructor.
            _openGLCanvas3D.PropertyChanged += (s, e) => _openGLCanvas3D.RefreshWindow();
            _openGLCanvas3D.ZoomChanged += OpenGLCanvas3D_ZoomChanged;
        }

        /// <summary>
        /// Converts the polygon's float node positions to DoublePoint, in node order, and hands
        /// them to the presenter. Every pose handler and SetImportedPolygon call this, so the
        /// presenter always has the positions for the latest translation, rotation and flip.
        /// </summary>
        private void UpdateImportedModelPositions(InnerPolygon polygon)
        {
            var positions = polygon.Nodes
                .Select(item => new DoublePoint(item.Position.X, item.Position.Y, item.Position.Z))
                .ToArray();
            Presenter.Value.UpdateImportedModelPositions(positions);
        }

        #region ICadFeaValidationToolView

        /// <summary>
        /// Writes a stored pose into the numeric boxes and the flip checkbox. The designer limits
        /// rotation to ±360 and translation to ±100000, with three decimal places each.
        /// </summary>
        public void InitTransformationParams(DoublePoint translation, DoublePoint rotation, bool flipped)
        {
            Link.RunBlocking(() =>
            {
                _transXNum.Value = (decimal) translation.X;
                _transYNum.Value = (decimal) translation.Y;
                _transZNum.Value = (decimal) translation.Z;

                _rotXNum.Value = (decimal) rotation.X;
                _rotYNum.Value = (decimal) rotation.Y;
                _rotZNum.Value = (decimal) rotation.Z;

                _flipChb.Checked = flipped;
            });
        }

        /// <summary>
        /// Builds one texture from the packed color table and gives it to the components overlay
        /// and to both HUDs, so all three map values with the same colors.
        /// </summary>
        public void SetColorScheme(uint[] colorScale)
        {
            if (colorScale == null) throw new ArgumentNullException("colorScale");

            Link.RunBlocking(() =>
            {
                var texture = OpenGLCanvasHelper.GetColorScaleTexture(colorScale);

                _componentsOverlay.ColorScaleTexture = texture;
                _computedColorScaleHud.ColorScaleTexture = texture;
                _importedColorScaleHud.ColorScaleTexture = texture;

                _openGLCanvas3D.RefreshWindow();
            });
        }

        /// <summary>
        /// Checks the inputs on the caller's thread before any UI work. Positions, values and
        /// texCoords must be parallel arrays of equal length, so node i takes position i, value i
        /// and texture coordinate i.
        /// </summary>
        public void SetComputedPolygon(FeaModelData data, CameraFrameData frame, PointF[] texCoords)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (data.Positions == null) throw new InvalidOperationException("Positions are not assigned!");
            if (data.Values == null) throw new InvalidOperationException("Values are not assigned!");
            if (data.Indices == null) throw new InvalidOperationException("Indices are not assigned!");
            if (texCoords == null) throw new ArgumentNullException("texCoords");
            if (data.Positions.Length != data.Values.Length)
                throw new ArgumentException("Lengths of data.Positions and data.Values must match!");
            if (data.Positions.Length != texCoords.Length)
                throw new ArgumentException("Lengths of data.Positions and texCoords must match!");


            Link.RunBlocking(() =>
            {
                // AddOrModify keeps slot 0 and Clear drops its old nodes, so the nodes are rebuilt
                // from scratch each time.
                var polygon = _componentsOverlay.InnerPolys.AddOrModify(ComputedInnerPolygonIndex);
                polygon.Nodes.Clear();
                for (var i = 0; i < data.Positions.Length; ++i)
                {
                    var position = data.Positions[i];
                    var value = data.Values[i];
                    var node = new NodeComponent(new PointF3D((float) position.X, (float) position.Y, (float) position.Z),
                        texCoords[i], (float) value)
                    {
                        // Nodes at invalid positions are still added, which keeps indices aligned
                        // with the data arrays. They are hidden and left out of the min and max
                        // below.
                        Visible = position.IsValid
                    };
                    polygon.Nodes.Add(node);
                }

                var visibleItems = polygon.Nodes.Where(item => item.Visible).ToArray();
                // Without a camera frame there is no image to map, so the polygon is drawn plain
                // instead of value-mapped.
                polygon.Appearance = frame != null
                    ? InnerPolygonAppearanceType.ValueMappedPolygon
                    : InnerPolygonAppearanceType.PlainPolygon;
                // The range spans only the visible nodes. For example, values 2, 5 and 9 where the
                // 9 sits at an invalid position give a range of 2 to 5. At least one position must
                // be valid, because Min and Max throw on an empty sequence.
                polygon.MinValue = visibleItems.Min(item => item.Value);
                polygon.MaxValue = visibleItems.Max(item => item.Value);
                polygon.SetIndices(data.Indices);

                _computedColorScaleHud.MinValue = polygon.MinValue;
                _computedColorScaleHud.MaxValue = polygon.MaxValue;
                _computedColorScaleHud.Title = data.ValueDescription;

                // Passes the current texture in so the helper can reuse or update it for the new
                // frame.
                using (var texture = OpenGLCanvasHelper.GetOrUpdateStandaloneTexture(frame, _componentsOverlay.ImageTexture))
                {
                    _componentsOverlay.ImageTexture = texture;
                }

                // Resets the view so it is rebuilt around the new computed geometry.
                _openGLCanvas3D.ResetView();
                _openGLCanvas3D.RefreshWindow();
            });
        }

        /// <summary>
        /// Only positions are required. Indices and values are optional, and whether each is
        /// present decides how the model is drawn and which comparisons are allowed.
        /// </summary>
        public void SetImportedPolygon(FeaModelData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (data.Positions == null) throw new InvalidOperationException("Positions are not assigned!");

            Link.RunBlocking(() =>
            {
                // The flags are set before any other work so that UpdateValues and the appearance
                // choice below see the current import.
                _importedIndicesPresent = data.Indices != null;
                _importedValuesPresent = data.Values != null;

                if (_importedValuesPresent && data.Positions.Length != data.Values.Length)
                    throw new ArgumentException("If values are provided, their count must match the number of positions!");

                // Slot 1 is reused, so a second import replaces the first model rather than adding
                // another.
                var polygon = _componentsOverlay.InnerPolys.AddOrModify(ImportedInnerPolygonIndex);
                polygon.Nodes.Clear();
                for (var i = 0; i < data.Positions.Length; ++i)
                {
                    var position = data.Positions[i];
                    var node = new NodeComponent(new PointF3D((float) position.X, (float) position.Y, (float) position.Z));
                    if (_importedValuesPresent)
                        node.Value = (float) data.Values[i];
                    polygon.Nodes.Add(node);
                }
                // Without indices the polygon gets an empty index list and is drawn as a point
                // cloud.
                polygon.SetIndices(_importedIndicesPresent ? data.Indices : new uint[0]);

                // Indices and values give a value-mapped mesh. Indices alone give a plain mesh and
                // show the fill checkbox, which ImportBtn_Click hides before each import. Values
                // alone give a value-mapped point cloud, and neither gives a plain point cloud.
                if (_importedIndicesPresent && _importedValuesPresent)
                    polygon.Appearance = InnerPolygonAppearanceType.ValueMappedMesh;
                else if (_importedIndicesPresent)
                {
                    _fillCadModelChb.Visible = true;
                    polygon.Appearance = InnerPolygonAppearanceType.PlainMesh;
                }
                else if (_importedValuesPresent)
                    polygon.Appearance = InnerPolygonAppearanceType.ValueMappedPointCloud;
                else
                    polygon.Appearance = InnerPolygonAppearanceType.PlainPointCloud;

                // Takes the freshly loaded positions as the base pose, then reapplies the
                // translation, rotation and flip already in the controls, so a re-import keeps the
                // pose the user set.
                polygon.SetAsOriginForTransformations();
                polygon.SetTranslation((float)_transXNum.Value, (float)_transYNum.Value, (float)_transZNum.Value);
                polygon.SetRotation((float)_rotXNum.Value, (float)_rotYNum.Value, (float)_rotZNum.Value);
                polygon.SetFlip(false, false, _flipChb.Checked);

                // The imported range and scale title change only when values came with the file.
                // Otherwise the scale is hidden and keeps its old numbers.
                if (_importedValuesPresent)
                {
                    var visibleItems = polygon.Nodes.Where(item => item.Visible).ToArray();
                    polygon.MinValue = visibleItems.Min(item => item.Value);
                    polygon.MaxValue = visibleItems.Max(item => item.Value);
                    _importedColorScaleHud.MinValue = polygon.MinValue;
                    _importedColorScaleHud.MaxValue = polygon.MaxValue;
                    _importedColorScaleHud.Title = data.ValueDescription;
                }
                _importedColorScaleHud.Visible = _importedValuesPresent;

                _openGLCanvas3D.ResetView();
                _openGLCanvas3D.RefreshWindow();

                // The transform controls and geometry comparison become usable once a model
                // exists. Value comparison needs imported values.
                _transformControlsLayout.Enabled = true;
                _compareGeometryChb.Enabled = true;
                _compareValuesChb.Enabled = _importedValuesPresent;

                UpdateImportedModelPositions(polygon);
            });
        }

        /// <summary>
        /// Replaces the computed polygon's node values and visibility with comparison or restored
        /// results. values and validityFlags are indexed by node and must be at least as long as
        /// the node list; values must match it exactly.
        /// </summary>
        public void UpdateValues(bool[] validityFlags, uint[] indices, double[] values, string description, bool hideImportedValues)
        {
            if (values == null) throw new ArgumentNullException("values");

            var polygon = _componentsOverlay.InnerPolys.AddOrModify(ComputedInnerPolygonIndex);

            if (values.Length != polygon.Nodes.Count)
                throw new ArgumentException("The number of values must match the number of nodes in the computed polygon!");

            for (var i = 0; i < polygon.Nodes.Count; ++i)
            {
                var node = polygon.Nodes[i];
                var value = values[i];
                node.Value = (float) value;
                node.Visible = validityFlags[i];
            }

            // Indices are set again before invalid triangles are filtered out, so triangles
            // removed by an earlier call can come back once their nodes turn valid.
            polygon.SetIndices(indices);
            polygon.FilterOutInvalidTriangles();
            
            var visibleItems = polygon.Nodes.Where(item => item.Visible).ToArray();
            // Same visible-only range as in SetComputedPolygon, so at least one flag must be true.
            polygon.MinValue = visibleItems.Min(item => item.Value);
            polygon.MaxValue = visibleItems.Max(item => item.Value);

            _computedColorScaleHud.MinValue = polygon.MinValue;
            _computedColorScaleHud.MaxValue = polygon.MaxValue;
            _computedColorScaleHud.Title = description;

            // Only an import with values has a value-mapped look to switch. For example,
            // hideImportedValues true on an import with indices gives PlainMesh and hides the
            // imported scale.
            if (_importedValuesPresent)
            {
                var importedPolygon = _componentsOverlay.InnerPolys.AddOrModify(ImportedInnerPolygonIndex);
                if (_importedIndicesPresent)
                    importedPolygon.Appearance = hideImportedValues
                        ? InnerPolygonAppearanceType.PlainMesh
                        : InnerPolygonAppearanceType.ValueMappedMesh;

                else
                    importedPolygon.Appearance = hideImportedValues
                        ? InnerPolygonAppearanceType.PlainPointCloud
                        : InnerPolygonAppearanceType.ValueMappedPointCloud;

                _importedColorScaleHud.Visible = !hideImportedValues;
            }

            _openGLCanvas3D.RefreshWindow();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The checkboxes and the export button are reset only after a file is chosen. Unchecking a
        /// comparison box runs its own handler, which asks the presenter to restore values before
        /// the new model loads.
        /// </summary>
        private void ImportBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
                {
                    if (_loadModelDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    _fillCadModelChb.Visible = false;
                    _fillCadModelChb.Checked = false;
                    _compareGeometryChb.Checked = false;
                    _compareValuesChb.Checked = false;
                    _exportComparisonBtn.Enabled = false;

                    // The extension is lowercased, so ".STL" and ".stl" take the same path. Any
                    // other extension imports nothing, yet the reset above has already happened.
                    string extension = Path.GetExtension(_loadModelDialog.FileName).ToLower();
                    if (extension == ".stl")
                    {
                        Presenter.Value.ImportStlModel(_loadModelDialog.FileName);
                    }
                    else if (extension == ".csv")
                    {
                        int positionColumnStartIndex, valuesColumnIndex;
                        using (var dialog = new CsvModelSettingsDialog())
                        {
                            // The user picks the first position column and the values column from
                            // a preview of the file. Cancelling the dialog leaves without
                            // importing.
                            dialog.InitCsvPreview(_loadModelDialog.FileName);
                            dialog.ShowDialog();
                            if (dialog.DialogResult != DialogResult.OK) return;

                            positionColumnStartIndex = dialog.PositionColumnStartIndex;
                            valuesColumnIndex = dialog.ValuesColumnIndex;
                        }

                        Presenter.Value.ImportCsvFile(_loadModelDialog.FileName, positionColumnStartIndex, valuesColumnIndex);
                    }
                    else if (extension == ".vtk")
                    {
                        Presenter.Value.ImportVtkModel(_loadModelDialog.FileName);
                    }
                });
        }

        /// <summary>
        /// The license check comes before the save dialog, so a trial user is never asked for a
        /// file name.
        /// </summary>
        private void ExportComparisonBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
                {
                    if (!Presenter.Value.CheckNonTrialLicense()) return;
                    if (_exportFileDialog.ShowDialog() != DialogResult.OK) return;

                    var polygon = _componentsOverlay.InnerPolys[ComputedInnerPolygonIndex];
                    // Hidden nodes are exported as null, which keeps one entry per node in node
                    // order. The description is the computed HUD title that the last
                    // SetComputedPolygon or UpdateValues call set.
                    var values = polygon.Nodes.Select(item => item.Visible ? (double?) item.Value : null);
                    Presenter.Value.ExportComparison(_exportFileDialog.FileName, values.ToArray(), _computedColorScaleHud.Title);
                });
        }

        /// <summary>
        /// The fill checkbox is shown only for imports with indices but no values. Checked, it
        /// draws the import as a filled polygon with triangles sorted by depth; unchecked, it goes
        /// back to a plain mesh.
        /// </summary>
        private void FillCadModelChb_CheckedChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
                {
                    var polygon = _componentsOverlay.InnerPolys[ImportedInnerPolygonIndex];
                    polygon.Appearance = _fillCadModelChb.Checked
                        ? InnerPolygonAppearanceType.PlainPolygon
                        : InnerPolygonAppearanceType.PlainMesh;
                    polygon.TriangleZOrderingEnabled = _fillCadModelChb.Checked;
                    _openGLCanvas3D.RefreshWindow();
                });
        }

        private void CompareGeometryChb_CheckedChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
                {
                    // Checking this box unchecks the value box first, whose own handler then
                    // runs; only a checked box unchecks the other, else that handler unchecked
                    // this box again. The transform controls stay locked while a geometry
                    // comparison is shown, because the comparison was computed for the current pose.
                    if (_compareGeometryChb.Checked) _compareValuesChb.Checked = false;
                    // The export button is enabled only while a comparison is shown, because it
                    // exports the comparison values from the computed polygon.
                    _transformControlsLayout.Enabled = !_compareGeometryChb.Checked;
                    _exportComparisonBtn.Enabled = _compareGeometryChb.Checked;

                    if (_compareGeometryChb.Checked)
                    {
                        Presenter.Value.ComputeGeometryComparison();
                    }
                    else
                    {
                        Presenter.Value.RestoreValues();
                    }
                });
        }

        private void CompareValuesChb_CheckedChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
                {
                    // Mirror of the geometry handler. Switching straight from geometry to values
                    // first runs the geometry handler's unchecked branch, which restores values
                    // and unlocks the transform controls. This handler then locks them again and
                    // computes the value comparison.
                    if (_compareValuesChb.Checked) _compareGeometryChb.Checked = false;
                    _transformControlsLayout.Enabled = !_compareValuesChb.Checked;
                    _exportComparisonBtn.Enabled = _compareValuesChb.Checked;

                    if (_compareValuesChb.Checked)
                    {
                        Presenter.Value.ComputeValueComparison();
                    }
                    else
                    {
                        Presenter.Value.RestoreValues();
                    }
                });
        }

        /// <summary>
        /// Indexes slot 1 directly, so it expects an imported polygon to exist whenever a
        /// translation value changes.
        /// </summary>
        private void TranslationNumeric_ValueChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
                {
                    var polygon = _componentsOverlay.InnerPolys[ImportedInnerPolygonIndex];
                    polygon.SetTranslation((float) _transXNum.Value, (float) _transYNum.Value, (float) _transZNum.Value);
                    _openGLCanvas3D.RefreshWindow();
                    Presenter.Value.StoreTranslation(new DoublePoint((double) _transXNum.Value, (double) _transYNum.Value, (double) _transZNum.Value));

                    UpdateImportedModelPositions(polygon);
                });
        }

        private void AlignCentersBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
                {
                    // Does nothing until a model has been imported.
                    if (_componentsOverlay.InnerPolys.Count <= ImportedInnerPolygonIndex)
                    {
                        return;
                    }

                    var computedPolygon = _componentsOverlay.InnerPolys[ComputedInnerPolygonIndex];
                    var importedPolygon = _componentsOverlay.InnerPolys[ImportedInnerPolygonIndex];

                    // Adds the offset between the two polygon centers to the current translation.
                    // For example, a computed center x of 10, an imported center x of 4 and a
                    // translation x of 2 give a new translation x of 8.
                    var centerDiff = computedPolygon.Center - importedPolygon.Center;
                    _transXNum.Value += (decimal) centerDiff.X;
                    _transYNum.Value += (decimal) centerDiff.Y;
                    _transZNum.Value += (decimal) centerDiff.Z;
                    importedPolygon.SetTranslation((float) _transXNum.Value, (float) _transYNum.Value, (float) _transZNum.Value);
                    _openGLCanvas3D.RefreshWindow();
                    Presenter.Value.StoreTranslation(new DoublePoint((double) _transXNum.Value, (double) _transYNum.Value, (double) _transZNum.Value));

                    UpdateImportedModelPositions(importedPolygon);
                });
        }

        private void RotationNumeric_ValueChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
                {
                    var polygon = _componentsOverlay.InnerPolys[ImportedInnerPolygonIndex];
                    polygon.SetRotation((float) _rotXNum.Value, (float) _rotYNum.Value, (float) _rotZNum.Value);
                    _openGLCanvas3D.RefreshWindow();
                    Presenter.Value.StoreRotation(new DoublePoint((double) _rotXNum.Value, (double) _rotYNum.Value, (double) _rotZNum.Value));

                    UpdateImportedModelPositions(polygon);
                });
        }

        /// <summary>
        /// Flips only along the third axis, and the flag is stored so the presenter can hand it
        /// back through InitTransformationParams.
        /// </summary>
        private void FlipChb_CheckedChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
                {
                    var polygon = _componentsOverlay.InnerPolys[ImportedInnerPolygonIndex];
                    polygon.SetFlip(false, false, _flipChb.Checked);
                    _openGLCanvas3D.RefreshWindow();
                    Presenter.Value.StoreFlip(_flipChb.Checked);

                    UpdateImportedModelPositions(polygon);
                });
        }

        private void OpenGLCanvas3D_ZoomChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
                {
                    // Ties the spinner step to the zoom level, so an arrow click moves the model
                    // by an amount that fits the view. For example, a zoom of 500 gives a step of
                    // 1.0.
                    var increment = (decimal) (_openGLCanvas3D.Zoom * 0.002f);
                    _transXNum.Increment = _transYNum.Increment = _transZNum.Increment = increment;
                });
        }

        #endregion
    }
}
