using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.LicenseManager;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using OpenGLCanvas2DLib;

namespace EvraRen.UI.Base.Controls.Overlays
{
    /// <summary>
    /// Handles primitives overlays and mouse interaction with them.
    /// </summary>
    /// <remarks>
    /// If more overlays are to be handled in the GUI, the base class can be reused.
    /// </remarks>
    public abstract class PrimitivesOverlayBase : IDisposable
    {
        /// <summary>
        /// GL canvas on which the overlays are drawn on
        /// </summary>
        protected readonly OpenGLCanvas2D _glCanvas;
        /// <summary>
        /// Specific type of primitive. It must be a single one, combinations are not allowed.
        /// </summary>
        protected readonly PrimitiveType _primitiveType;

        /// <summary>
        /// Currently opened context menu with widgets specific for this class.
        /// </summary>
        private PrimitivesOverlayContextMenu _contextMenu;
        /// <summary>
        /// Graph data to present in value selection widget in the context menu. Mm units are expected for all objects including probes.
        /// </summary>
        protected GraphFrameData _graphDataMm;
        /// <summary>
        /// Should data removing motion be displayed and widths (if available) be presented in the case of 2D data underneath.
        /// To display them in 3D support of respective camera settings is required as well.
        /// </summary>
        private bool _isMotionRemovalAndWidthSupported;
        /// <summary>
        /// Can unit conversions and divider manipulation be used on the shown primitives?
        /// </summary>
        private bool _areConversionsAndDividerManipulationSupported;

        /// <summary>
        /// Overlay used for drawing of primitive on the GL canvas.
        /// </summary>
        protected GLOverlayBase _overlay;
        /// <summary>
        /// Reference data in pixel units serving to the overlay, all operations are performed in these units.
        /// </summary>
        protected ReferenceTrackedData _refDataPx;
        /// <summary>
        /// Reference data in pixel units serving to pattern quality evaluation.
        /// Usually only the first element is used, in the case of two primitives (stereo roi), primitives computed by individual cameras are used.
        /// </summary>
        private ReferenceTrackedData[] _templateEvaluationDataPx;
        /// <summary>
        /// Template size in pixels.
        /// </summary>
        protected Size _templateSize;
        /// <summary>
        /// Tracked data currently served in the GUI, they are rendered on the GL canvas.
        /// </summary>
        protected IRenderableTrackedData _trackedDataPxOrMm;
        /// <summary>
        /// Width marker size in pixels.
        /// </summary>
        protected Size _widthTemplateSize;
        
        /// <summary>
        /// Assign pattern quality color
        /// </summary>
        protected static readonly Dictionary<PatternAnalyzer.Quality, Color> PatternQualityToColor = new Dictionary<PatternAnalyzer.Quality, Color>
        {
            {PatternAnalyzer.Quality.NotComputed, Color.Black},
            {PatternAnalyzer.Quality.Unusable, Color.Red},
            {PatternAnalyzer.Quality.Warning, Color.DarkRed},
            {PatternAnalyzer.Quality.Good, Color.Olive},
            {PatternAnalyzer.Quality.Excellent, Color.Green}
        };


        /// <summary>
        /// Initializes a new instance of the <see cref="PrimitivesOverlayBase"/> class.
        /// </summary>
        /// <param name="glCanvas">GL canvas to paint on.</param>
        /// <param name="primitiveType">Type of primitive the overlay is handling.</param>
        protected PrimitivesOverlayBase(OpenGLCanvas2D glCanvas, PrimitiveType primitiveType)
        {
            _glCanvas = glCanvas;
            _primitiveType = primitiveType;
        }

        /// <summary>
        /// Gets a value indicating whether overlay serves to 2D data.
        /// </summary>
        protected bool Is2D { get; private set; }

        #region Context menu
        /// <summary>
        /// Context menu item corresponding to the 2D graph data types.
        /// </summary>
        protected abstract ContextMenuValueType ContextMenuValueTypes2D { get; }
        /// <summary>
        /// Context menu item corresponding to the 3D graph data types.
        /// </summary>
        protected abstract ContextMenuValueType ContextMenuValueTypes3D { get; }
        /// <summary>
        /// Context menu actions for this kind of primitive in 2D.
        /// </summary>
        protected abstract ContextMenuActionType ContextMenuActionTypes2D { get; }
        /// <summary>
        /// Context menu actions for this kind of primitive in 3D.
        /// </summary>
        protected abstract ContextMenuActionType ContextMenuActionTypes3D { get; }
        /// <summary>
        /// Shows the context menu updated for the given probe.
        /// </summary>
        /// <param name="probeIndex">Index of the probe the menu is opened for.</param>
        /// <param name="imageLocation">Location of the click in image coordinates.</param>
        protected abstract void ShowUpdatedContextMenu(int probeIndex, PointF imageLocation);
        #endregion

        #region Reaction to parameter changes
        /// <summary>
        /// Sets template size.
        /// </summary>
        /// <value>The template size.</value>
        public abstract Size TemplateSize { set; }

        /// <summary>
        /// Sets width template size in pixels.
        /// </summary>
        public virtual Size WidthTemplateSize
        {
            set { _widthTemplateSize = value; }
        }
        /// <summary>
        /// Refreshes pattern quality evaluation (either width only, or generic markers).
        /// </summary>
        /// <param name="isWidth">Width markers, or generic ones.</param>
        public abstract void RefreshTemplateEvalutions(bool isWidth);
        #endregion

        /// <summary>
        /// Finalizes entering primitive and sets it to the ready position.
        /// </summary>
        public abstract void FinalizeEnteredPrimitive();

        #region Input interactivity 
        private bool _interactivityEnabled = true;
        /// <summary>
        /// Gets or sets interactivity flag which puts together manipulation and selection.
        /// </summary>
        public bool InteractivityEnabled
        {
            get { return _interactivityEnabled; }
            set
            {
                // Each of the three flags reapplies the combined state to the overlay immediately,
                // so the order in which they are set does not matter.
                _interactivityEnabled = value;
                UpdateInteractivity();
            }
        }

        private bool _manipulationEnabled = true;
        /// <summary>
        /// Gets or sets manipulation flag which enables moving of markers on primitives.
        /// </summary>
        public bool ManipulationEnabled
        {
            get { return _manipulationEnabled; }
            set
            {
                _manipulationEnabled = value;
                UpdateInteractivity();
            }
        }

        private bool _selectionEnabled = true;
        /// <summary>
        /// Gets or sets selection flag which enables selection of primitives.
        /// </summary>
        public bool SelectionEnabled
        {
            get {return _selectionEnabled; }
            set
            {
                _selectionEnabled = value;
                UpdateInteractivity();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether primitives can be entered by the user.
        /// </summary>
        public bool PrimitiveEntryEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether primitive can be added by mouse clicking.
        /// </summary>
        protected bool PrimitiveEntryActive
        {
            get
            {
                // Entry needs manipulation enabled, this overlay's primitive type active in the
                // reference data, and entry switched on; all three must hold or a left click on
                // the canvas adds nothing.
                return ManipulationEnabled
                       && _refDataPx.ActivePrimitiveType == _primitiveType
                       && PrimitiveEntryEnabled;
            }
        }
        #endregion

        /// <summary>
        /// Sets visibility of the overlay.
        /// </summary>
        /// <param name="enabled">If set to <c>true</c> overlay is visible.</param>
        public virtual void SetTransparency(bool enabled)
        {
            // this hides the overlay without preventing it from recieving events
            _overlay.Transparency = (enabled) ? 0.3f : 0;
        }
        /// <summary>
        /// Reaction to manipulation, selection or movement enabling or disabling.
        /// </summary>
        protected virtual void UpdateInteractivity()
        {
            // Moving markers is blocked while probe pairing is active, so clicks during pairing
            // only select probes and cannot drag them; the pairing flag change triggers this
            // method again through the property-changed handler.
            _overlay.MovementEnabled = InteractivityEnabled 
                && ManipulationEnabled
                && !_refDataPx.IsProbePairingActive;
            // Selection depends only on the interactivity and selection flags, not on pairing,
            // because pairing itself works through marker selection.
            _overlay.SelectionEnabled = InteractivityEnabled && SelectionEnabled;
        }

        /// <summary>
        /// Resets overlay state on assigned variables.
        /// </summary>
        /// <param name="is2D">Overlay is supposed to show 2D data?</param>
        /// <param name="isMotionRemovalAndWidthSupported">Can width be visualized and displacement removed?</param>
        /// <param name="areConversionsAndDividerManipulationSupported">Can unit conversions and divider manipulation be used on the shown primitives?</param>
        public void ReinitCameraStatus(bool is2D, 
            bool isMotionRemovalAndWidthSupported,
            bool areConversionsAndDividerManipulationSupported)
        {
            // Camera mode and feature support decide which context menu entries exist, so a cached
            // menu built for the previous mode is discarded here.
            Is2D = is2D;
            _isMotionRemovalAndWidthSupported = isMotionRemovalAndWidthSupported;
            _areConversionsAndDividerManipulationSupported = areConversionsAndDividerManipulationSupported;
            RemoveContextMenuIfAny();
        }

        /// <summary>
        /// Reinitializes value range selection widget (shown in the context menu) and reference data in general.
        /// </summary>
        /// <param name="refDataPx">Reference data in pixel units.</param>
        /// <exception cref="ArgumentException">No reference data.</exception>
        public void ReinitReferenceData(params ReferenceTrackedData[] refDataPx)
        {
            if (refDataPx == null)
            {
                throw new ArgumentNullException("refDataPx");
            }

            if (refDataPx.Length == 0)
            {
                throw new ArgumentException("refDataPx");
            }

            // Unsubscribe from the previous reference data first so that a replaced object no
            // longer drives interactivity updates on this overlay.
            if (_refDataPx != null)
            {
                _refDataPx.PropertyChanged -= RefDataPx_PropertyChanged;
            }

            // The first element becomes the working reference data; the whole array is kept for
            // pattern quality evaluation, so a stereo pair is evaluated in both cameras.
            _refDataPx = refDataPx[0];
            _refDataPx.PropertyChanged += RefDataPx_PropertyChanged;
            _templateEvaluationDataPx = refDataPx;
            // The cached menu holds the old reference data, so it must be rebuilt on next use.
            RemoveContextMenuIfAny();
        }

        /// <summary>
        /// Reinitializes tracked data.
        /// </summary>
        /// <param name="trackedDataPxOrMm">Tracked data in pixels or milimeters (units needed to create 3D lines etc.).</param>
        /// <param name="graphDataMm">Graph data in millimeters.</param>
        /// <exception cref="ArgumentNullException">Some arguments are null.</exception>
        public void SetTrackedData(IRenderableTrackedData trackedDataPxOrMm, GraphFrameData graphDataMm)
        {
            if (trackedDataPxOrMm == null)
            {
                throw new ArgumentNullException("trackedDataPxOrMm");
            }

            if (graphDataMm == null)
            {
                throw new ArgumentNullException("graphDataMm");
            }

            _trackedDataPxOrMm = trackedDataPxOrMm;
            _graphDataMm = graphDataMm;
            // Renderables are refreshed only after both fields are assigned, because derived
            // updates read tracked data and graph data together.
            UpdateRenderables();
        }

        /// <summary>
        /// Updates overlays according to currently assigned primitives/lines.
        /// </summary>
        /// <remarks>
        /// Derived classes must override this.
        /// </remarks>
        public abstract void UpdateRenderables();
        /// <summary>
        /// Construct context menu for this concrete overlay.
        /// </summary>
        /// <param name="supportedGraphDataTypes2D">Supported graph data show in 2D scenario.</param>
        /// <param name="supportedGraphDataTypes3D">Supported graph data shown in 3D scenario.</param>
        /// <param name="isSingleton">Is this a context menu for a singleton item?</param>
        /// <param name="hasValueSelection">Does the context menu have value selection widget?</param>
        /// <param name="hasVectorSelection">Does the context menu have vector selection widget?</param>
        /// <returns>Context menu with 
        /// <paramref name="supportedGraphDataTypes2D"/>, <paramref name="supportedGraphDataTypes3D"/>, 
        /// <see cref="ContextMenuValueTypes2D"/>, <see cref="ContextMenuValueTypes3D"/>,
        /// <see cref="ContextMenuActionTypes2D"/>, <see cref="ContextMenuActionTypes3D"/>,
        /// </returns>
        protected PrimitivesOverlayContextMenu GetOrCreateContextMenu(
            GraphDataValueType[] supportedGraphDataTypes2D,
            GraphDataValueType[] supportedGraphDataTypes3D,
            bool isSingleton = false, 
            bool hasValueSelection = false, 
            bool hasVectorSelection = false)
        {
            // The menu is built once and reused until a reinit or dispose clears it, so the flags
            // passed on later calls are ignored while a menu exists.
            if (_contextMenu != null)
            {
                return _contextMenu;
            }

            var supportedTypes =
                Is2D ? supportedGraphDataTypes2D : supportedGraphDataTypes3D;
            var supportedValueTypes =
                Is2D ? ContextMenuValueTypes2D : ContextMenuValueTypes3D;
            var supportedActions =
                Is2D ? ContextMenuActionTypes2D : ContextMenuActionTypes3D;

            // Width types, the widths value type and motion removal require both camera support
            // and a width tracking licence; polylines keep the widths value type even without
            // them.
            if (!(_isMotionRemovalAndWidthSupported && RegistrationManager.Instance.IsWidthTrackingAvailable))
            {
                supportedTypes = supportedTypes.Except(GraphDataValueTypeExtensions.AllWidthTypes).ToArray();
                if (_primitiveType != PrimitiveType.PolylineProbe)
                {
                    supportedValueTypes &= ~ContextMenuValueType.Widths;
                }

                supportedActions &= ~ContextMenuActionType.RemoveMotion;
            }

            // Neck gauge length and length change values are removed only when the licence lacks
            // neck gauge length.
            if (_primitiveType == PrimitiveType.NeckGauge)
            {
                if (!RegistrationManager.Instance.IsNeckGaugeLengthAvailable)
                {
                    var lengthTypes = GraphDataValueTypeExtensions.Lengths.Concat(GraphDataValueTypeExtensions.LengthChanges).ToArray();
                    supportedTypes = supportedTypes.Where(item => !lengthTypes.Contains(item)).ToArray();
                }
            }

            // Displacement approximation depends only on camera support, not on the licence.
            if (!_isMotionRemovalAndWidthSupported)
            {
                supportedActions &= ~ContextMenuActionType.DisplacementApproximation;
            }

            if (!_areConversionsAndDividerManipulationSupported)
            {
                supportedValueTypes &= ~ContextMenuValueType.Dividers;
                supportedActions &= ~(ContextMenuActionType.ConvertUnits | ContextMenuActionType.DisplayDividerValues);
            }

            _contextMenu = new PrimitivesOverlayContextMenu(_primitiveType, _glCanvas, _refDataPx, 
                supportedTypes, supportedValueTypes, supportedActions, 
                isSingleton, hasValueSelection, hasVectorSelection);
            return _contextMenu;
        }

        /// <summary>
        /// Converts milimeters to pixels if needed (3D <c>RealTrackedData</c> uses milimeters everywhere).
        /// </summary>
        /// <param name="pointMm">Point value in milimeters.</param>
        /// <param name="refDataPx">Reference data in pixels, if not supplied, the current value is used.</param>
        /// <returns>Same point in pixels.</returns>
        protected DoublePoint ConvertMmToPxIfNeeded(DoublePoint pointMm, ReferenceTrackedData refDataPx = null)
        {
            return ConvertMmToPxIfNeeded(new[] { pointMm }, refDataPx).Single();
        }

        /// <summary>
        /// Converts milimeters to pixels if needed (3D <c>RealTrackedData</c> uses milimeters everywhere).
        /// </summary>
        /// <param name="pointsMm">Points as milimeter coordinates.</param>
        /// <param name="refDataPx">Reference data in pixels, if not supplied, the current value is used.</param>
        /// <returns>Point converted to pixels.</returns>
        protected DoublePoint[] ConvertMmToPxIfNeeded(DoublePoint[] pointsMm, ReferenceTrackedData refDataPx = null)
        {
            // Only 3D real tracked data is in millimetres; any other tracked data is already in
            // pixels and is returned unchanged, which includes the case where no tracked data has
            // been set.
            if (!(_trackedDataPxOrMm is RealTrackedData))
            {
                return pointsMm;
            }

            // An explicit reference is used per camera when evaluating stereo templates, since
            // each camera has its own conversion.
            if (refDataPx == null)
            {
                refDataPx = _refDataPx;
            }

            return refDataPx.PointConverter.ConvertMmToPx(pointsMm);
        }

        /// <summary>
        /// Gets marker color for given patter quality.
        /// </summary>
        /// <param name="pointPxOrMm">Position of the point/marker to check.</param>
        /// <param name="isWidth">Width, or generic marker?</param>
        /// <returns>Assigned color.</returns>
        protected Color EvaluateMarkerTemplate(DoublePoint pointPxOrMm, bool isWidth)
        {
            // With pattern quality evaluation switched off every marker is black, the same colour
            // as not computed, and the reference data is not needed.
            if (!SettingsLocator.Instance.GetSettings<ComputationSettings>().CorrelationParameters.EvaluatePatternQuality)
            {
                return Color.Black;
            }

            if (_templateEvaluationDataPx == null)
            {
                throw new InvalidOperationException("Reference data have not been initialized yet!");
            }

            // Evaluations that return not computed are ignored, so one camera without a result
            // does not mask another camera's result.
            var qualitiesOfEvals = new List<PatternAnalyzer.Quality>();
            foreach (var refDataPx in _templateEvaluationDataPx)
            {
                var pointPx = ConvertMmToPxIfNeeded(pointPxOrMm, refDataPx);
                var qualityOfEvaluation = refDataPx.EvaluateMarkerTemplate(pointPx, isWidth, !Is2D);
                if (qualityOfEvaluation != PatternAnalyzer.Quality.NotComputed)
                {
                    qualitiesOfEvals.Add(qualityOfEvaluation);
                }
            }

            // The worst quality across cameras decides the colour, assuming the quality enum is
            // ordered from worst to best; with no computed result the marker is black.
            var minQuality = qualitiesOfEvals.Count > 0 ? qualitiesOfEvals.Min() : PatternAnalyzer.Quality.NotComputed;
            return PatternQualityToColor[minQuality];
        }

        /// <summary>
        /// Only the pairing flag affects interactivity; other property changes are ignored here.
        /// </summary>
        private void RefDataPx_PropertyChanged(object sender, ReferenceTrackedDataPropertyName name)
        {
            if (name == ReferenceTrackedDataPropertyName.ProbePairingActive)
            {
                UpdateInteractivity();
            }
        }

        /// <summary>
        /// If a context menu is currently opened on the GUI, it will be closed.
        /// </summary>
        private void RemoveContextMenuIfAny()
        {
            if (_contextMenu != null)
            {
                _contextMenu.Dispose();
                _contextMenu = null;
            }
        }
        #region IDisposable
        /// <summary>
        ///     Performs application-defined tasks associated with
        ///     freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            RemoveContextMenuIfAny();
        }

        #endregion
    }

    /// <summary>
    /// Overlay handling class with a particular type of overlay that can be assigned to primitives.
    /// </summary>
    /// <typeparam name="OverlayT">Overlay type returned by <see cref="CreateOverlay"/>.</typeparam>
    public abstract class PrimitivesOverlayBase<OverlayT> : PrimitivesOverlayBase where OverlayT : GLOverlayBase
    {
        /// <summary>
        /// Creates concrete overlay for the template class.
        /// </summary>
        /// <param name="glCanvas">GL canvas on which the overlay should be drawn.</param>
        /// <returns>Assigned overlay.</returns>
        protected abstract OverlayT CreateOverlay(OpenGLCanvas2D glCanvas);

        /// <summary>
        /// The overlay made by <see cref="CreateOverlay"/>, as its own type.
        /// </summary>
        protected OverlayT Overlay => (OverlayT)_overlay;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrimitivesOverlayBase"/> class.
        /// </summary>
        /// <param name="glCanvas">GL canvas to paint on.</param>
        /// <param name="primitiveType">Type of primitive the overlay is handling.</param>
        protected PrimitivesOverlayBase(OpenGLCanvas2D glCanvas, PrimitiveType primitiveType)
            : base(glCanvas, primitiveType)
        {
            // The overlay is created in the base constructor, so a derived CreateOverlay runs
            // before the derived constructor body and must not rely on fields that constructor
            // sets.
            _overlay = CreateOverlay(_glCanvas);
            _glCanvas.RegisterOverlay(_overlay);
        }
    }
}
