/*
 * Context menu base for one tracked primitive drawn on a 2D OpenGL canvas. The primitive is
 * identified by a type and an index, and clicks on the menu's items become edits of the reference
 * tracked data. Derived menus call SetPrimitiveIndex before Show. Show rebuilds the graph-data
 * check marks from the primitive and opens the menu at a point converted from image coordinates.
 * OnItemClicked dispatches by item kind: text boxes rename the primitive, menu items toggle
 * settings or run actions chosen by the runtime type of their Tag, and combo boxes apply the
 * number read from the box. Some actions set the _forceClosure flag. Without that flag, OnClosing
 * cancels any close caused by an item click, so the menu stays open for repeated toggling.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Computation.Expressions;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.UI.Base.Dialogs;
using EvraRen.UI.Controls.Properties;
using EvraRen.Utilities;
using OpenGLCanvasBase;
using OpenGLCanvas2DLib;

namespace EvraRen.UI.Base.Controls.ContextMenus
{
    public abstract class PrimitivesOverlayMenuBase : AggregatedEnumMenuBase
    {
        /// <summary>
        /// Canvas that owns the menu while it is shown; its image-to-screen conversion positions
        /// the menu.
        /// </summary>
        private readonly OpenGLCanvas2D _glCanvas;
        /// <summary>
        /// Passed together with _primitiveIndex to nearly every modifier call. Some type-wide
        /// settings, such as sectors, grid points and mesh preview, use it alone.
        /// </summary>
        private readonly PrimitiveType _primitiveType;
        /// <summary>
        /// Every edit goes through this object, either directly or through one of its modifier
        /// properties.
        /// </summary>
        private readonly ReferenceTrackedData _referenceDataPx;
        /// <summary>
        /// Starts at -1. Derived menus must set it through SetPrimitiveIndex before Show, because
        /// Show and every handler look up or edit the primitive by type and this index.
        /// </summary>
        private int _primitiveIndex = -1;
        /// <summary>
        /// When true, lets the next item-click close go through and makes OnItemClicked ignore
        /// further clicks. OnClosing resets it on every closing attempt.
        /// </summary>
        private bool _forceClosure;

        /// <summary>
        /// Stores the canvas, type and data. The primitive type is also handed to the base menu
        /// together with true.
        /// </summary>
        protected PrimitivesOverlayMenuBase(PrimitiveType primitiveType, OpenGLCanvas2D glCanvas, ReferenceTrackedData referenceDataPx)
            : base(true, primitiveType)
        {
            _primitiveType = primitiveType;
            _glCanvas = glCanvas;
            _referenceDataPx = referenceDataPx;
        }

        /// <summary>
        /// Must be called before Show. UpdateCheckedStateOfGraphData resolves the primitive from
        /// this index, and so does every click handler.
        /// </summary>
        protected void SetPrimitiveIndex(int primitiveIndex)
        {
            _primitiveIndex = primitiveIndex;
        }

        /// <summary>
        /// Check marks are rebuilt before the menu appears, so they reflect the primitive's current
        /// graph data rather than a previous opening.
        /// </summary>
        protected void Show(PointF imageLocation)
        {
            UpdateCheckedStateOfGraphData();
            // Image coordinates are truncated by the int casts, so (12.7, 3.2) becomes (12, 3)
            // before conversion. The resulting point is passed with the canvas as the owning
            // control.
            Show(_glCanvas, _glCanvas.ConvertImageToScreenPoint((int) imageLocation.X, (int) imageLocation.Y));
        }

        /// <summary>
        /// Lets a close go through unless it was caused by an item click. An item click closes the
        /// menu only when the handler set _forceClosure.
        /// </summary>
        protected override void OnClosing(ToolStripDropDownClosingEventArgs e)
        {
            // Toggling StartPointFixed leaves the flag false, so the close is cancelled and the
            // menu stays open. Delete sets the flag, so the menu closes. Closes for other reasons,
            // such as clicking outside or pressing a key, are never cancelled here.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked && !_forceClosure)
            {
                e.Cancel = true;
            }
            // Reset on every attempt, cancelled or not, so each new close request starts from
            // "keep open".
            _forceClosure = false;

            base.OnClosing(e);
        }

        /// <summary>
        /// A click that arrives while _forceClosure is still set is dropped entirely, including
        /// RestoreFocus and the base handling.
        /// </summary>
        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            if (_forceClosure)
            {
                return;
            }

            // Text boxes, menu items and combo boxes each go to their own handler. Any other item
            // kind reaches RestoreFocus and the base without touching data.
            var textBox = e.ClickedItem as ToolStripTextBox;
            if (textBox != null)
            {
                OnTextBoxClicked(textBox);
            }
            else if (e.ClickedItem is ToolStripMenuItem)
            {
                OnMenuItemClicked((ToolStripMenuItem) e.ClickedItem);
            }
            else if (e.ClickedItem is ToolStripComboBox)
            {
                OnComboBoxClicked((ToolStripComboBox) e.ClickedItem);
            }

            RestoreFocus();

            // The base runs last, so a _forceClosure set by the handlers above is already in place
            // when OnClosing sees a close caused by this click.
            base.OnItemClicked(e);
        }

        /// <summary>
        /// The new name is accepted only if none of its characters is in the reserved expression
        /// set. Empty text passes, because All is true for an empty sequence, and is passed to
        /// RenamePrimitive as is.
        /// </summary>
        private void OnTextBoxClicked(ToolStripTextBox textBox)
        {
            if (textBox.Text.All(ch => !ValueExpression.AllReservedCharacters.Contains(ch)))
            {
                _referenceDataPx.RenamePrimitive(_primitiveType, _primitiveIndex, textBox.Text);
            }
            else
            {
                // The message shows the rejected text and the reserved characters. The primitive
                // keeps its old name.
                MessageBox.Show(string.Format(UiControlsStrings.genericNameChangedErrorStr, textBox.Text, ValueExpression.AllReservedCharactersAsUiString), UiControlsStrings.errorStr, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The checks run in order on the Tag's runtime type. A tag that matches none of them
        /// throws.
        /// </summary>
        private void OnMenuItemClicked(ToolStripMenuItem menuItem)
        {
            // Tags of this type mark submenu headers, whose clicks do nothing.
            if (menuItem.Tag is ContextMenuGraphDataSubmenuType)
            {
                return;
            }
            if (menuItem.Tag is GraphDataValueType)
            {
                // The value type is toggled for this single primitive. The selector toggle below
                // takes no index, so it applies to the whole primitive type.
                _referenceDataPx.DataTypeModifier.ToggleGraphDataValueType(_primitiveType, _primitiveIndex, (GraphDataValueType) menuItem.Tag);
                // Check marks are rebuilt from the primitive's data instead of being flipped
                // locally.
                UpdateCheckedStateOfGraphData();
            }
            else if (menuItem.Tag is GraphDataSelectorType)
            {
                _referenceDataPx.DataTypeModifier.ToggleGraphDataSelectorType(_primitiveType, (GraphDataSelectorType) menuItem.Tag);
                UpdateCheckedStateOfGraphData();
            }
            else if (menuItem.Tag is ContextMenuGraphDataActionType)
            {
                var tag = (ContextMenuGraphDataActionType) menuItem.Tag;
                switch (tag)
                {
                    case ContextMenuGraphDataActionType.UncheckAll:
                        // An empty array clears every selected graph data type of this primitive,
                        // and the menu stays open.
                        _referenceDataPx.DataTypeModifier.SetGraphDataTypes(_primitiveType, _primitiveIndex, new GraphDataValueType[0]);
                        UpdateCheckedStateOfGraphData();
                        break;
                    case ContextMenuGraphDataActionType.SetForAllProbesOfType:
                        // ToArray copies this primitive's current selection before it is applied
                        // to every primitive of the same type. The menu then closes.
                        var selectedValueTypes = _referenceDataPx.FindPrimitiveByTypeIndex(_primitiveType, _primitiveIndex).SelectedValueTypes.ToArray();
                        _referenceDataPx.DataTypeModifier.SetGraphDataTypesForAll(_primitiveType, selectedValueTypes);
                        _forceClosure = true;
                        break;
                    case ContextMenuGraphDataActionType.SetAsDefault:
                        _referenceDataPx.DataTypeModifier.SetGraphDataTypesAsDefault(_primitiveType, _primitiveIndex);
                        _forceClosure = true;
                        break;
                    default:
                        throw new InvalidOperationException("PrimitivesOverlayContextMenu - ContextMenuGraphDataActionType");
                }
            }
            else if (menuItem.Tag is ContextMenuActionType)
            {
                var tag = (ContextMenuActionType) menuItem.Tag;
                switch (tag)
                {
                    case ContextMenuActionType.CrossSectionAreaCalculator:
                        // The dialog is disposed by the using block. Only OK applies the area and
                        // closes the menu; any other result leaves both data and menu unchanged.
                        using (var form = new CrossSectionAreaCalculator())
                        {
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                _referenceDataPx.LineProbeModifier.SetCrossSectionAreaOfSpecimen(_primitiveType, _primitiveIndex, form.CrossSectionArea);
                                _forceClosure = true;
                            }
                        }
                        break;
                    case ContextMenuActionType.StartPointFixed:
                        _referenceDataPx.LineProbeModifier.ToggleStartPointFixed(_primitiveType, _primitiveIndex);
                        // The usual pattern: the modifier toggles the data, then the check mark is
                        // flipped locally instead of being read back from the primitive.
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.EndPointFixed:
                        _referenceDataPx.LineProbeModifier.ToggleEndPointFixed(_primitiveType, _primitiveIndex);
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.LengthAndRotationLocked:
                        _referenceDataPx.LineProbeModifier.ToggleLengthAndRotationLocked(_primitiveType, _primitiveIndex);
                        menuItem.Checked = !menuItem.Checked;
                        // For polyline probes the FreeEdit check is cleared as well. The lookup
                        // result is used without a null check, so polyline menus must contain a
                        // FreeEdit item.
                        if (_primitiveType == PrimitiveType.PolylineProbe)
                        {
                            GetMenuItemOrNull(ContextMenuActionType.FreeEdit).Checked = false;
                        }
                        break;
                    case ContextMenuActionType.AlignWithX:
                        // The axis is given as a unit vector, (1, 0) for X. X and Y alignment are
                        // shown as exclusive: the other check is cleared and this one is set, so
                        // clicking twice keeps it checked.
                        _referenceDataPx.LineProbeModifier.AlignWithAxis(_primitiveType, _primitiveIndex, new DoublePoint(1, 0));
                        GetMenuItemOrNull(ContextMenuActionType.AlignWithY).Checked = false;
                        menuItem.Checked = true;
                        break;
                    case ContextMenuActionType.AlignWithY:
                        _referenceDataPx.LineProbeModifier.AlignWithAxis(_primitiveType, _primitiveIndex, new DoublePoint(0, 1));
                        GetMenuItemOrNull(ContextMenuActionType.AlignWithX).Checked = false;
                        menuItem.Checked = true;
                        break;
                    case ContextMenuActionType.AlignWithXY:
                        // The strain gauge is taken from GetStrainGauges by index, whatever
                        // _primitiveType is. Its own current Rotation is passed to Rotate, and the
                        // check is only ever set, never cleared.
                        var primitiveStrainGauge = _referenceDataPx.GetStrainGauges()[_primitiveIndex];
                        _referenceDataPx.StrainGaugeModifier.Rotate(_primitiveIndex, primitiveStrainGauge.Rotation);
                        menuItem.Checked = true;
                        break;
                    case ContextMenuActionType.ExtendedGaugeMeasured:
                        _referenceDataPx.ChainProbeModifier.ToggleExtendedGaugeMeasured(_primitiveIndex);
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.KeepAspectRatio:
                        // This setting is flipped directly on the strain gauge object rather than
                        // through a modifier.
                        var primitive = _referenceDataPx.GetStrainGauges()[_primitiveIndex];
                        primitive.KeepAspectRatio = !primitive.KeepAspectRatio;
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.WidthEqualized:
                        _referenceDataPx.NeckGaugeModifier.ToggleWidthEqualized(_primitiveIndex);
                        menuItem.Checked = !menuItem.Checked;
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.PointsIndependent:
                        _referenceDataPx.PointGroupModifier.TogglePointsIndependent(_primitiveIndex);
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.SectionsIndependent:
                        
                        // Only polyline probes and neck gauges have a data toggle here. For any
                        // other type only the check mark flips.
                        if (_primitiveType == PrimitiveType.PolylineProbe)
                        {
                            _referenceDataPx.PolylineProbeModifier.ToggleSegmentsIndependent(_primitiveIndex);
                        }
                        else if (_primitiveType == PrimitiveType.NeckGauge)
                        {
                            _referenceDataPx.NeckGaugeModifier.ToggleWidthLinesIndependent(_primitiveIndex);
                        }
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.SectorsIndependent:
                        // This toggle is keyed by primitive type alone, so it affects every
                        // primitive of that type. The menu then closes.
                        _referenceDataPx.PolygonalAreaModifier.ToggleSectorsIndependent(_primitiveType);
                        menuItem.Checked = !menuItem.Checked;
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.AnchorPointsEnabled:
                        _referenceDataPx.NeckGaugeModifier.ToggleAnchorPoints(_primitiveIndex);
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.GridPointsHidden:
                        _referenceDataPx.PolygonalAreaModifier.ToggleHideGridPoints(_primitiveType);
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.VectorsHidden:
                        _referenceDataPx.PolygonalAreaModifier.ToggleHideVectors(_primitiveType, _primitiveIndex);
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.FillHoles:
                        // The cast throws InvalidCastException unless the primitive is a
                        // ReferencePolygonalArea, so this item must only appear in menus for such
                        // primitives.
                        var gridAreaHoles = (ReferencePolygonalArea) _referenceDataPx.FindPrimitiveByTypeIndex(_primitiveType, _primitiveIndex);
                        gridAreaHoles.FillHoles = !gridAreaHoles.FillHoles;
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.FreeEdit:
                        _referenceDataPx.PolylineProbeModifier.ToggleFreeEdit(_primitiveIndex);
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.PreviewMesh:
                        _referenceDataPx.PolygonalAreaModifier.ToggleEditMesh(_primitiveType);
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    case ContextMenuActionType.ConvertToRigid:
                        // Every conversion closes the menu.
                        _referenceDataPx.ConversionModifier.ConvertToRigidProbe(_primitiveType, _primitiveIndex);
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.ConvertToPoint:
                        _referenceDataPx.ConversionModifier.ConvertToPointProbe(_primitiveType, _primitiveIndex);
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.ConvertToPoints:
                        _referenceDataPx.ConversionModifier.ConvertToPointProbes(_primitiveType, _primitiveIndex);
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.ConvertToLine:
                        _referenceDataPx.ConversionModifier.ConvertToLineProbe(_primitiveType, _primitiveIndex);
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.ConvertToChain:
                        _referenceDataPx.ConversionModifier.ConvertToChainProbe(_primitiveType, _primitiveIndex);
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.ConvertToPolyline:
                        _referenceDataPx.ConversionModifier.ConvertToPolylineProbe(_primitiveType, _primitiveIndex);
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.ConvertToNeckGauge:
                        _referenceDataPx.ConversionModifier.ConvertToNeckGauge(_primitiveType, _primitiveIndex);
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.Rotate:
                        // Only neck gauges rotate. For other types the click changes nothing and
                        // the menu stays open.
                        if (_primitiveType == PrimitiveType.NeckGauge)
                        {
                            _referenceDataPx.NeckGaugeModifier.Rotate(_primitiveIndex);
                        }
                        break;
                    case ContextMenuActionType.Delete:
                        _referenceDataPx.RemovePrimitive(_primitiveType, _primitiveIndex);
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.ShowGlobalRange:
                        // Global and Local ranges pass an empty RangeF. Custom bounds come only
                        // from the ScaleMinimum and ScaleMaximum boxes.
                        _referenceDataPx.ResultingGridModifier.ChangeColorScale(_primitiveType, DataRangeType.Global, new RangeF());
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.ShowLocalRange:
                        _referenceDataPx.ResultingGridModifier.ChangeColorScale(_primitiveType, DataRangeType.Local, new RangeF());
                        _forceClosure = true;
                        break;
                    case ContextMenuActionType.PreventShortening:
                        // As with FillHoles, the cast requires the primitive to be a
                        // ReferenceCrackProbe.
                        var crackProbe = (ReferenceCrackProbe) _referenceDataPx.FindPrimitiveByTypeIndex(_primitiveType, _primitiveIndex);
                        crackProbe.PreventShortening = !crackProbe.PreventShortening;
                        menuItem.Checked = !menuItem.Checked;
                        break;
                    default:
                        throw new InvalidOperationException("PrimitivesOverlayContextMenu - ContextMenuActionType");
                }
            }
            else
            {
                throw new NotSupportedException("Unknown menu tag type.");
            }
        }

        /// <summary>
        /// The box's text is read once as a nullable number. Most cases do nothing when it is null.
        /// EnforcedWidth, AveragingThreshold, YoungsModulus and PoissonRatio pass the nullable on,
        /// null included.
        /// </summary>
        private void OnComboBoxClicked(ToolStripComboBox comboBox)
        {
            var value = GetComboBoxValue(comboBox);

            if (comboBox.Tag is ContextMenuValueType)
            {
                var tag = (ContextMenuValueType) comboBox.Tag;
                switch (tag)
                {
                    case ContextMenuValueType.Length:
                        if (value.HasValue)
                        {
                            // Neck gauges set their line length through their own modifier. All
                            // other types use the line-probe modifier with the type and index.
                            if (_primitiveType == PrimitiveType.NeckGauge)
                            {
                                _referenceDataPx.NeckGaugeModifier.SetLineLength(_primitiveIndex, value.Value);
                            }
                            else
                            {
                                _referenceDataPx.LineProbeModifier.SetLength(_primitiveType, _primitiveIndex, value.Value);
                            }
                        }
                        break;
                    case ContextMenuValueType.OriginalGaugeLength:
                        if (value.HasValue)
                        {
                            _referenceDataPx.ChainProbeModifier.SetOriginalGaugeLength(_primitiveIndex, value.Value);
                        }
                        break;
                    case ContextMenuValueType.Dividers:
                        if (value.HasValue)
                        {
                            // The int cast truncates, so 4.9 becomes 4 dividers.
                            _referenceDataPx.LineProbeModifier.SetNumberOfDividers(_primitiveType, _primitiveIndex, (int) value.Value);
                        }
                        break;
                    case ContextMenuValueType.Width:
                        if (value.HasValue)
                        {
                            // Strain gauges have their own width setter. Other probes use the
                            // type-and-index setter on the data object.
                            if (_primitiveType == PrimitiveType.StrainGauge)
                            {
                                _referenceDataPx.StrainGaugeModifier.SetWidth(_primitiveIndex, value.Value);
                            }
                            else
                            {
                                _referenceDataPx.SetProbeWidth(_primitiveType, _primitiveIndex, value.Value);
                            }
                        }
                        break;
                    case ContextMenuValueType.Height:
                        if (value.HasValue)
                        {
                            _referenceDataPx.StrainGaugeModifier.SetHeight(_primitiveIndex, value.Value);
                        }
                        break;
                    case ContextMenuValueType.CrossSections:
                        if (value.HasValue)
                        {
                            // The count is truncated like Dividers, so 3.7 cuts into 3 sections.
                            _referenceDataPx.NeckGaugeModifier.Cut(_primitiveIndex, (int) value.Value);
                        }
                        break;
                    case ContextMenuValueType.EnforcedWidth:
                        _referenceDataPx.NeckGaugeModifier.SetEnforcedWidth(_primitiveIndex, value);
                        break;
                    case ContextMenuValueType.Stiffness:
                        if (value.HasValue)
                        {
                            // Negative input is clamped, so -5 becomes a stiffness of 0. The force
                            // gauge is picked by index from GetForceGauges.
                            _referenceDataPx.GetForceGauges()[_primitiveIndex].Stiffness = Math.Max(value.Value, 0);
                        }
                        break;
                    case ContextMenuValueType.AveragingThreshold:
                        _referenceDataPx.ChainProbeModifier.SetAveragingThreshold(_primitiveIndex, value);
                        break;
                    case ContextMenuValueType.CrossSectionArea:
                        if (value.HasValue)
                        {
                            _referenceDataPx.LineProbeModifier.SetCrossSectionAreaOfSpecimen(_primitiveType, _primitiveIndex, value.Value);
                        }
                        break;
                    case ContextMenuValueType.GridSpacing:
                        if (value.HasValue)
                        {
                            _referenceDataPx.PolygonalAreaModifier.SetGridSpacing(_primitiveType, _primitiveIndex, (int) value.Value);
                        }
                        break;
                    case ContextMenuValueType.YoungsModulus:
                        var referenceGridArea1 = _referenceDataPx.GetGridArea();
                        // Both material values need a grid area. Without one, a
                        // NullReferenceException is thrown before anything is assigned.
                        if (referenceGridArea1 == null)
                        {
                            throw new NullReferenceException();
                        }
                        referenceGridArea1.YoungsModulusMPa = value;
                        break;
                    case ContextMenuValueType.PoissonRatio:
                        var referenceGridArea2 = _referenceDataPx.GetGridArea();
                        if (referenceGridArea2 == null)
                        {
                            throw new NullReferenceException();
                        }
                        referenceGridArea2.PoissonRatio = value;
                        break;
                    case ContextMenuValueType.DisplayedValue:
                        // The combo's selected index is used directly as an index into
                        // DisplayedValueItems, so their entries must be in the same order.
                        _referenceDataPx.ResultingGridModifier.ChangeDisplayedDataType(_primitiveType, DisplayedValueItems[comboBox.SelectedIndex]);
                        _forceClosure = true;
                        break;
                    case ContextMenuValueType.DisplayedVector:
                        // Enum.GetValues lists the vector types sorted by underlying value. The
                        // combo's items must follow that order. Each value is cast to
                        // GraphDataValueType by its number.
                        var vecT = (ContextMenuVectorType[]) Enum.GetValues(typeof(ContextMenuVectorType));
                        _referenceDataPx.DataTypeModifier.SetShownVectorType(_primitiveType, _primitiveIndex, (GraphDataValueType) vecT[comboBox.SelectedIndex]);
                        break;
                    case ContextMenuValueType.ScaleMinimum:
                        // The other bound is read from its own box, and both must parse. With min
                        // 5 and max 3, Math.Min gives the range (3, 3), so the minimum never
                        // exceeds the maximum.
                        var max = GetComboBoxValue(GetComboBoxOrNull(ContextMenuValueType.ScaleMaximum));
                        if (value.HasValue && max.HasValue) // remember to check both values
                        {
                            var newScale = new RangeF((float) Math.Min(value.Value, max.Value), (float) max.Value);
                            _referenceDataPx.ResultingGridModifier.ChangeColorScale(_primitiveType, DataRangeType.Custom, newScale);
                        }
                        break;
                    case ContextMenuValueType.ScaleMaximum:
                        // Mirrors ScaleMinimum. With min 5 and max 3, Math.Max gives the range (5,
                        // 5).
                        var min = GetComboBoxValue(GetComboBoxOrNull(ContextMenuValueType.ScaleMinimum));
                        if (min.HasValue && value.HasValue) // remember to check both values
                        {
                            var newScaleMax = new RangeF((float) min.Value, (float) Math.Max(min.Value, value.Value));
                            _referenceDataPx.ResultingGridModifier.ChangeColorScale(_primitiveType, DataRangeType.Custom, newScaleMax);
                        }
                        break;
                    case ContextMenuValueType.AnalyzedWidth:
                        if (value.HasValue)
                        {
                            // Floored at 21, then truncated: 10 becomes 21 and 30.7 becomes 30.
                            _referenceDataPx.GetCrackProbes()[_primitiveIndex].AnalyzedAreaWidth = (int) Math.Max(value.Value, 21);
                        }
                        break;
                    case ContextMenuValueType.AngleMeasurementDistance:
                        if (value.HasValue)
                        {
                            // Floored at 0.0001, so zero or negative input becomes 0.0001.
                            _referenceDataPx.GetCrackProbes()[_primitiveIndex].AngleMeasurementDistance = Math.Max(0.0001, value.Value);
                        }
                        break;
                    default:
                        throw new InvalidOperationException("PrimitivesOverlayContextMenu - ContextMenuValueType");
                }
            }
            else
            {
                throw new NotSupportedException("Unknown combo box tag type.");
            }
        }

        /// <summary>
        /// Called from Show and after graph data toggles. The primitive's selected value types set
        /// the exclusive check state of the graph data items.
        /// </summary>
        private void UpdateCheckedStateOfGraphData()
        {
            var primitive = _referenceDataPx.FindPrimitiveByTypeIndex(_primitiveType, _primitiveIndex);
            ExclusiveSetGraphDataItemsChecked(primitive.SelectedValueTypes);

            // Because of the else-if, the single-width-line branch runs only for primitives
            // without graph data selectors.
            var selectors = primitive as IGraphDataSelectorTypes;
            if (selectors != null)
            {
                ExclusiveSetMenuItemsChecked(selectors.GraphDataSelectorTypes, true);
            }
            else if (primitive is ISingleWidthLine)
            {
                // The width box is disabled when width is not tracked, and only if the menu has
                // one. Nothing here enables it again.
                if (!primitive.IsWidthTracked)
                {
                    var widthComboBox = GetComboBoxOrNull(ContextMenuValueType.Width);
                    if (widthComboBox != null)
                    {
                        widthComboBox.Enabled = false;
                    }
                }
            }
        }
    }
}
