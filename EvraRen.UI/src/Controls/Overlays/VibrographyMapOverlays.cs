using System;
using System.Drawing;
using System.Linq;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.HUDs;
using OpenGLCanvas2DProps.Overlays;
using OpenGLCanvasBase;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Utilities;

namespace EvraRen.UI.Controls.Overlays {

    /// <summary>
    /// Event arguments for zero value index change
    /// </summary>
    public class ZeroValueIndexChangedEventArgs : EventArgs {
        public ZeroValueIndexChangedEventArgs(int zeroValueIndex) {
            ZeroValueIndex = zeroValueIndex;
        }

        public int ZeroValueIndex { get; private set; }
    }

    /// <summary>
    /// Grid overlay for the vibrography mapping
    /// </summary>
    internal class VibrographyGridOverlay {

        private readonly CircularColorScaleHud _circularScaleHud;
        private readonly LinearColorScaleHud _linearScaleHud;
        private readonly MappedAreaOverlay _overlay;
        private readonly ValuedPolygon _polygon;

        private EvraRen.Domain.DataTypes.Primitives.ReferencePolygonalArea _polygonalArea;
        /// <summary>
        /// Index of the node chosen as the phase zero reference; -1 means none.
        /// </summary>
        private int _zeroValueIndex = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public VibrographyGridOverlay(OpenGLCanvas2D glCanvas, bool displayPhase) {
            _overlay = new MappedAreaOverlay(glCanvas, false) { Visible = false };
            _overlay.PolygonMovedOrSelected += Overlay_PolygonMovedOrSelected;
            glCanvas.RegisterOverlay(_overlay);
            // All grid nodes belong to a single polygon with id 0.
            _polygon = _overlay.ValuedPolygons.AddOrModify(0);

            if (displayPhase) {
                _circularScaleHud = new CircularColorScaleHud(glCanvas, false) { Visible = false };
                glCanvas.RegisterOverlay(_circularScaleHud);
                _polygon.CircularScaleEnabled = true;
                // Phase values run from -1 to 1, so the circular scale wraps at those limits.
                _polygon.ScaleMin = -1;
                _polygon.ScaleMax = 1;
            } else {
                _linearScaleHud = new LinearColorScaleHud(glCanvas, false) { Visible = false };
                glCanvas.RegisterOverlay(_linearScaleHud);
            }
        }

        /// <summary>
        /// Event raised when the position of the marker with zero value changed
        /// </summary>
        public event EventHandler<ZeroValueIndexChangedEventArgs> ZeroValueIndexChanged;

        /// <summary>
        /// Flag whether the overlay is displayed in 2D
        /// </summary>
        public bool Visible {
            get { return _overlay.Visible; }
            set {
                _overlay.Visible = value;
                if (_circularScaleHud != null) {
                    _circularScaleHud.Visible = value;
                }
                if (_linearScaleHud != null) {
                    _linearScaleHud.Visible = value;
                }
            }
        }

        /// <summary>
        /// Updates the inspection grid
        /// </summary>
        /// <param name="polygonalArea">Polygonal area with grid points</param>
        /// <param name="validityFlags">Validity flags for the points in polygonal area</param>
        /// <param name="indices">Triangulation indices</param>
        public void UpdateGrid(ReferencePolygonalArea polygonalArea, bool[] validityFlags, uint[] indices) {
            _polygonalArea = polygonalArea;
            // Node indices may change with the new grid, so the old reference marker is cleared
            // and the reference reset.
            if (_zeroValueIndex != -1) {
                _polygon.Nodes[_zeroValueIndex].Appearance = NodeAppearanceType.Normal;
                _zeroValueIndex = -1;
            }
            for (int i = 0; i < polygonalArea.GridPoints.Length; ++i) {
                // Only new nodes get IsValueShown set, so a setting changed on an existing node is
                // kept.
                bool createNew = i >= _polygon.Nodes.Count;
                var stamp = _polygon.Nodes.AddOrModify(i);
                if (createNew) {
                    stamp.IsValueShown = true;
                }
                stamp.Position = polygonalArea.GridPoints[i].ToPointF();
                // validityFlags must have at least as many entries as GridPoints.
                stamp.IsValid = validityFlags[i];
            }
            // Removes nodes left from a larger earlier grid.
            _polygon.Nodes.TrimExcess(polygonalArea.GridPoints.Length);
            _polygon.SetIndices(indices);
        }

        /// <summary>
        /// Updates the displayed values
        /// </summary>
        /// <param name="values">Values to display (null means no value)</param>
        /// <param name="description">Description</param>
        public void UpdateValues(double?[] values, string description) {
            // UpdateGrid must run first, and values must have exactly one entry per node.
            if (_polygonalArea == null) {
                throw new InvalidOperationException("No grid loaded yet, use UpdateGrid() method first!");
            }
            if (_polygon.Nodes.Count != values.Length) {
                throw new ArgumentException("The number of input values must match the number of nodes in loaded polygon (grid)!");
            }
            for (int i = 0; i < _polygon.Nodes.Count; ++i) {
                if (values[i] != null) {
                    // With a reference node the value is shown relative to it and wrapped back
                    // into -1..1; e.g. 0.9 against a reference of -0.8 gives 1.7, shown as -0.3.
                    if (_zeroValueIndex != -1 && values[_zeroValueIndex] != null) {
                        double min = (double)values[_zeroValueIndex];
                        double diff = (double)(values[i] - min);
                        if (diff < -1) {
                            diff += 2;
                        } else if (diff > 1) {
                            diff -= 2;
                        }
                        _polygon.Nodes[i].Value = (float)diff;
                    } else {
                        _polygon.Nodes[i].Value = (float)values[i];
                    }
                } else {
                    // Null values are written as 0 so the node keeps a defined value.
                    _polygon.Nodes[i].Value = 0; // This value should be invalid anyway
                }
            }
            if (_circularScaleHud != null) {
                _circularScaleHud.TitleFirst = _polygonalArea.Name + ":";
                _circularScaleHud.TitleSecond = description;
            }
            if (_linearScaleHud != null) {
                // Null entries are skipped by Min and Max; an empty or all-null array yields 0 for
                // both ends.
                _polygon.ScaleMin = _linearScaleHud.MinValue = (float)values.DefaultIfEmpty().Min().GetValueOrDefault();
                _polygon.ScaleMax = _linearScaleHud.MaxValue = (float)values.DefaultIfEmpty().Max().GetValueOrDefault();
                _linearScaleHud.TitleFirst = _polygonalArea.Name + ":";
                _linearScaleHud.TitleSecond = description;
            }
        }

        /// <summary>
        /// Sets the color scale texture
        /// </summary>
        /// <param name="texture">Texture</param>
        public void SetColorScale(CountedRef<ManagedTexture> texture) {
            _overlay.ColorScaleTexture = texture;
            if (_circularScaleHud != null) {
                _circularScaleHud.ColorScaleTexture = texture;
            }
            if (_linearScaleHud != null) {
                _linearScaleHud.ColorScaleTexture = texture;
            }
        }

        private void Overlay_PolygonMovedOrSelected(object sender, PolygonChangedOrSelectedEventArgs e) {
            // The zero reference only applies to the circular phase scale.
            if (_circularScaleHud == null) {
                // We're using linear scale, we don't need zero value index
                return;
            }
            var polygon = _overlay.ValuedPolygons[e.PolygonId];
            // Nothing happens when no node was picked by the selection.
            if (polygon.AutoSelectedNodeId == -1) {
                return;
            }
            if (_zeroValueIndex != -1) {
                polygon.Nodes[_zeroValueIndex].Appearance = NodeAppearanceType.Normal;
            }
            // Picking the current reference node again turns the reference off; picking another
            // node moves it there.
            _zeroValueIndex = (_zeroValueIndex != polygon.AutoSelectedNodeId ? polygon.AutoSelectedNodeId : -1); // switching on and off
            if (_zeroValueIndex != -1) {
                polygon.Nodes[_zeroValueIndex].Appearance = NodeAppearanceType.Highlighted;
            }
            // Listeners get the new index, or -1 when the reference was turned off.
            ZeroValueIndexChanged.SafeInvoke(this, new ZeroValueIndexChangedEventArgs(_zeroValueIndex));
        }
    }

    /// <summary>
    /// Line overlay for the vibrography mapping
    /// </summary>
    internal class VibrographyLineOverlay {

        private readonly LinesOverlay _overlay;

        /// <summary>
        /// Constructor
        /// </summary>
        public VibrographyLineOverlay(OpenGLCanvas2D glCanvas) {
            _overlay = new LinesOverlay(glCanvas, false) { Visible = false, MovementEnabled = false };
            glCanvas.RegisterOverlay(_overlay);
        }

        /// <summary>
        /// Flag whether the overlay is displayed in 2D
        /// </summary>
        public bool Visible {
            get { return _overlay.Visible; }
            set { _overlay.Visible = value; }
        }

        /// <summary>
        /// Updates the line and the name
        /// </summary>
        /// <param name="name">New name</param>
        /// <param name="line">Line</param>
        public void UpdateLine(string name, DoubleLine line) {
            // The line overlay keeps a single line with id 0, created on first use.
            var markerLine = _overlay.Lines.AddOrModify(0);
            markerLine.StartMarker.Name = name;
            markerLine.StartMarker.Position = (PointF)line.StartPoint;
            markerLine.EndMarker.Position = (PointF)line.EndPoint;
        }

        /// <summary>
        /// Updates the value displayed on the line
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="description">Description</param>
        /// <param name="unit">Unit</param>
        public void UpdateValue(double? value, string description, string unit) {
            // A null value clears the text; otherwise it shows e.g. "Amplitude=1.235 mm" with
            // three decimals.
            _overlay.Lines.AddOrModify(0).EndMarker.Info = (value != null ? string.Format("{0}={1:0.000} {2}", description, value.Value, unit) : string.Empty);
        }
    }

    /// <summary>
    /// A point overlay
    /// </summary>
    internal class VibrographyPointOverlay {

        private readonly CompositeMarkersOverlay _overlay;

        /// <summary>
        /// Constructor
        /// </summary>
        public VibrographyPointOverlay(OpenGLCanvas2D glCanvas) {
            _overlay = new CompositeMarkersOverlay(glCanvas, false) { Visible = false, MovementEnabled = false };
            glCanvas.RegisterOverlay(_overlay);
        }

        /// <summary>
        /// Flag whether the overlay is displayed in 2D
        /// </summary>
        public bool Visible {
            get { return _overlay.Visible; }
            set { _overlay.Visible = value; }
        }

        /// <summary>
        /// Updates the point and the name
        /// </summary>
        /// <param name="name">New name</param>
        /// <param name="point">Point</param>
        public void UpdatePoint(string name, DoublePoint point) {
            // The point overlay keeps a single marker with id 0, created on first use.
            var marker = _overlay.CompositeMarkers.AddOrModify(0);
            marker.Name = name;
            marker.Position = (PointF)point;
        }

        /// <summary>
        /// Updates the value displayed on the point
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="description">Description</param>
        /// <param name="unit">Unit</param>
        public void UpdateValue(double? value, string description, string unit) {
            // A null value clears the text; otherwise it shows three decimals with the unit.
            _overlay.CompositeMarkers.AddOrModify(0).Info = (value != null ? string.Format("{0}={1:0.000} {2}", description, value.Value, unit) : string.Empty);
        }
    }
}
