/*
 * Draws result grids on a 2D OpenGL canvas: one overlay for a tracked grid area and one for a PIV
 * field, both passing reference and tracked data to the shared UpdateGrid of GridOverlayBase. The
 * area overlay also lets the user draw a cross-section path with the middle mouse button.
 * MouseDown starts or finishes the path, MouseMove drags its end and rebuilds parallel section
 * lines, MouseUp or a second click ends it, and LostFocus abandons it. CommitSelectedSections then
 * samples every section line against the tracked mesh and passes the labelled paths to the
 * reference data's ResultingGridModifier.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DigitalImageCorrelation;
using EvraRen.Domain.Computation.Geometry;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.HUDs;
using OpenGLCanvas2DProps.Overlays;
using OpenGLCanvasBase;
using SharedCvTypes;
using PrimitiveType = EvraRen.Domain.DataTypes.Primitives.PrimitiveType;


namespace EvraRen.UI.Base.Controls.Overlays
{
    /// <summary>
    /// The grid overlay for the GridArea primitive, with a licensed tool for picking cross-section
    /// paths.
    /// </summary>
    public sealed class ResultingAreaOverlay : GridOverlayBase
    {
        /// <summary>
        /// Holds the drawn main line at index 0, followed by the parallel section lines generated
        /// from it.
        /// </summary>
        private readonly CustomOverlay _sectionsOverlay;
        /// <summary>
        /// True from the first middle click until the path is committed or discarded; it is the
        /// only condition that MouseMove and MouseUp check.
        /// </summary>
        private bool _enteringNewPath;

        public ResultingAreaOverlay( OpenGLCanvas2D glCanvas )
            : base( glCanvas, PrimitiveType.GridArea )
        {
            _sectionsOverlay = new CustomOverlay( glCanvas, false );
            // The sections overlay is registered separately, so the Visible override must keep it
            // in step with this overlay.
            glCanvas.RegisterOverlay( _sectionsOverlay );

            glCanvas.MouseDown += GlCanvas_MouseDown;
            glCanvas.MouseMove += GlCanvas_MouseMove;
            glCanvas.MouseUp += GlCanvas_MouseUp;

            glCanvas.LostFocus += GlCanvas_LostFocus;
        }

        public override Boolean Visible
        {
            get => base.Visible;
            set
            {
                base.Visible = value;
                _sectionsOverlay.Visible = value;
            }
        }

        public override void UpdateRenderables()
        {
            ReferenceGridArea gridArea = _refDataPx.GetGridArea();
            DeformedGridArea trackedArea = _trackedDataPxOrMm.GetGridArea();

            UpdateGrid( gridArea, trackedArea );
        }

        private void GlCanvas_MouseDown( Object sender, MouseEventArgs e )
        {
            // Only MouseDown is gated; the other handlers act only when _enteringNewPath is set,
            // and only this handler sets it.
            if ( !InteractivityEnabled || !Visible || !_valuesPresent || _refDataPx.IsSecondary )
                return;

            if (!RegistrationManager.Instance.CurrentMapper.GetFeatureBool(LicensedBoolFeature.MainForm_AreaCrossSections ) )
            {
                return;
            }

            if ( e.Button == MouseButtons.Middle )
            {
                // A middle click with no path in progress and existing sections clears them, and
                // committing an empty collection clears the selected paths.
                if ( _enteringNewPath == false && _sectionsOverlay.Lines.Count > 0 )  // discard current path of lines
                {
                    _sectionsOverlay.Lines.Clear();
                    CommitSelectedSections();
                }
                else
                {
                    PointF mousePointInPx = _glCanvas.ConvertScreenToImagePoint( e.Location.X, e.Location.Y );

                    if (_enteringNewPath == false)
                    {
                        _sectionsOverlay.Lines.Clear();
                        // Starts a zero-length main line at the cursor; MouseMove then drags its
                        // end marker.
                        SimpleLine pathLine = _sectionsOverlay.Lines.AddOrModify( 0 );
                        pathLine.StartMarker.Position = mousePointInPx;
                        pathLine.EndMarker.Position = mousePointInPx;
                        pathLine.HideEndpoints = true;
                        pathLine.LineColor = Color.Black;
                        _enteringNewPath = true;
                    }
                    else
                    {
                        // A second click over the start marker cancels the path, so committing
                        // stores no paths.
                        if ( _sectionsOverlay.Lines.First().StartMarker.HitTest( mousePointInPx ) )  // ended over start point, discard path
                        {
                            _sectionsOverlay.Lines.Clear();
                        }

                        _enteringNewPath = false;
                        CommitSelectedSections();
                    }
                }

                _glCanvas.RefreshWindow();
            }
        }

        private void GlCanvas_MouseMove( Object sender, MouseEventArgs e )
        {
            if ( _enteringNewPath )  // update location of the end point of the line-in-progress
            {
                PointF mousePointInPx = _glCanvas.ConvertScreenToImagePoint( e.Location.X, e.Location.Y );
                _sectionsOverlay.Lines.First().EndMarker.Position = mousePointInPx;

                RefreshSections();

                _glCanvas.RefreshWindow();
            }
        }

        private void GlCanvas_MouseUp( Object sender, MouseEventArgs e )
        {
            if ( e.Button == MouseButtons.Middle && _enteringNewPath )
            {
                SimpleLine pathLine = _sectionsOverlay.Lines.First();
                PointF mousePointInPx = _glCanvas.ConvertScreenToImagePoint( e.Location.X, e.Location.Y );
                // If the button is released away from the start marker, the press was a drag and
                // the path is committed. Releasing on the start marker is a plain click, so the
                // path stays open until the next middle click.
                if ( pathLine.StartMarker.HitTest( mousePointInPx ) == false )  // not over start point, create path
                {
                    _enteringNewPath = false;
                    CommitSelectedSections();
                }

                _glCanvas.RefreshWindow();
            }
        }

        private void GlCanvas_LostFocus( Object sender, EventArgs e )
        {
            if ( _enteringNewPath )  // discard current incomplete path of lines
            {
                _sectionsOverlay.Lines.Clear();
                _enteringNewPath = false;
                CommitSelectedSections();
                _glCanvas.RefreshWindow();
            }
        }

        private void RefreshSections()
        {
            if ( _sectionsOverlay.Lines.Count == 0 )
                return;

            _sectionsOverlay.Lines.TrimExcess( 1 );
            SimpleLine pathLine = _sectionsOverlay.Lines.First();
            // The first line is the user-drawn main line, and all section lines are offsets of it.
            DoubleLine mainLine = new DoubleLine( pathLine.StartMarker.Position, pathLine.EndMarker.Position );
            DoublePoint normal = mainLine.Vector.GetNormalized();
            // parallel is normal rotated by 90 degrees, so offsets along it shift the main line
            // sideways.
            DoublePoint parallel = new DoublePoint( -normal.Y, normal.X );

            PresentationSettings displaySettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
            Int32 n = displaySettings.PostProcessingParameters.SectionCount;
            // SectionSpacing is a percentage of the main line's length; for example, 10 on a
            // 200-pixel line gives a spacing of 20 pixels.
            Double spacing = displaySettings.PostProcessingParameters.SectionSpacing * mainLine.Length * 0.01;
            List<DoubleLine> lines = new List<DoubleLine>( n - 1 );
            // Adds n/2 lines on the positive side at 1x, 2x, … the spacing.
            for ( Int32 i = 0; i < n / 2; i++ )
            {
                DoublePoint offset = parallel * spacing * (i + 1);
                DoubleLine line = new DoubleLine( mainLine.StartPoint + offset, mainLine.EndPoint + offset );
                lines.Add( line );
            }
            // Adds n/2 + n%2 - 1 lines on the negative side, so with the main line there are n
            // sections. For n = 5 that is 2 + 2 + 1, and for n = 4 it is 2 + 1 + 1.
            for ( Int32 i = 0; i < n / 2 + n % 2 - 1; i++ )
            {
                DoublePoint offset = parallel * spacing * (i + 1);
                DoubleLine line = new DoubleLine( mainLine.StartPoint - offset, mainLine.EndPoint - offset );
                lines.Add( line );
            }

            foreach ( DoubleLine line in lines )
            {
                SimpleLine simpleLine = new SimpleLine();
                simpleLine.StartMarker.Position = line.StartPoint.ToPointF();
                simpleLine.EndMarker.Position = line.EndPoint.ToPointF();
                simpleLine.HideEndpoints = true;
                simpleLine.LineColor = Color.Black;
                _sectionsOverlay.Lines.Add( simpleLine );
            }
        }

        private void CommitSelectedSections()
        {
            if ( _sectionsOverlay.Lines.Count == 0 )
            {
                _refDataPx.ResultingGridModifier.SetSelectedPaths( _primitiveType, null );
                return;
            }
            
            SimpleLine mainLine = _sectionsOverlay.Lines.First();
            // A mostly vertical path has its sections spread along X, so they are ordered by X;
            // otherwise they are ordered by Y. This keeps the labels A, B, … in spatial order
            // across the sections.
            Boolean lineVertical = Math.Abs( mainLine.StartMarker.Position.Y - mainLine.EndMarker.Position.Y ) > Math.Abs( mainLine.StartMarker.Position.X - mainLine.EndMarker.Position.X );
            SimpleLine[] lines = _sectionsOverlay.Lines.OrderBy( item => lineVertical ? item.StartMarker.Position.X : item.StartMarker.Position.Y ).ToArray();

            List<ISelectedPath> paths = new List<ISelectedPath>();

            DeformedGridArea area = _trackedDataPxOrMm.GetGridArea();
            // The locator is built on the tracked grid's points and triangles and is disposed when
            // the block ends, including on the early return.
            using ( PointLocator locator = PointLocator.Create( area.GridPoints, area.Triangles ) )
            {
                Int32 n = SettingsLocator.Instance.GetSettings<PresentationSettings>().PostProcessingParameters.SectionSegmentCount;
                // With no segments configured, the method returns without calling
                // SetSelectedPaths, so the previously selected paths stay in place.
                if ( n <= 0 )
                    return;

                Char pathIndex = 'A';
                foreach ( SimpleLine line in lines )
                {
                    Single dx = line.EndMarker.Position.X - line.StartMarker.Position.X;
                    Single dy = line.EndMarker.Position.Y - line.StartMarker.Position.Y;
                    dx /= n;
                    dy /= n;

                    List<SelectedPoint> points = new List<SelectedPoint>();
                    // Samples n + 1 evenly spaced points including both ends; for n = 4 on a line
                    // from (0,0) to (100,0), x is 0, 25, 50, 75 and 100.
                    for ( Int32 i = 0; i <= n; i++ )
                    {
                        Single x = line.StartMarker.Position.X + i * dx;
                        Single y = line.StartMarker.Position.Y + i * dy;

                        Vec3I triangle;
                        Vec3F barycentric;
                        if ( locator.LocatePoint( new DoublePoint( x, y ), out triangle, out barycentric ) == false )
                        {
                            // Samples outside the mesh are stored as null, so every path keeps n +
                            // 1 entries that stay aligned with their position along the line.
                            points.Add( null );
                            continue;
                        }

                        // Each sample is stored as the indices of its containing triangle's
                        // vertices and its barycentric weights, not as coordinates.
                        points.Add( new SelectedPoint( new[] { triangle.A, triangle.B, triangle.C }, new[] { barycentric.X, barycentric.Y, barycentric.Z } ) );
                    }

                    SelectedPath path = new SelectedPath( points, pathIndex.ToString() );
                    // Labels advance one character per section, so the first path is "A", the
                    // second "B", and so on.
                    pathIndex++;
                    paths.Add( path );
                }
            }

            _refDataPx.ResultingGridModifier.SetSelectedPaths( _primitiveType, paths.ToArray() );
        }
    }

    /// <summary>
    /// The grid overlay for the PIV field primitive; it adds no interaction.
    /// </summary>
    public sealed class ResultingFieldOverlay : GridOverlayBase
    {
        public ResultingFieldOverlay( OpenGLCanvas2D glCanvas )
            : base( glCanvas, PrimitiveType.PivField )
        {
        }

        public override void UpdateRenderables()
        {
            // When the tracked data also has a grid area, a colour scale anchored at the bottom is
            // moved to the top; any other anchor is left unchanged.
            if ( _trackedDataPxOrMm.GetGridArea() != null && _colorScaleHud.Anchor == AnchorStyles.Bottom )
            {
                _colorScaleHud.Anchor = AnchorStyles.Top;
            }

            ReferencePivField refPivField = _refDataPx.GetPivField();
            DeformedPivField trackedPointField = _trackedDataPxOrMm.GetPivField();
            UpdateGrid( refPivField, trackedPointField );
        }
    }
}
