/*
 * Shows several camera frames side by side as one stitched image on a 2D canvas, with a message
 * HUD that shows a not-found text while the overlay is not active. SetCameraCount must come first,
 * because it sizes the per-camera coordinate-system array that later index-based calls write into.
 * Each camera's texture grid is rebuilt when its coordinate system or the shared frame resolution
 * changes, but only while the resolution is non-empty. A missing or default coordinate system gets
 * a plain quad offset by camera index; otherwise a grid is stepped out in mm around the frame
 * centre and mapped back to texture coordinates.
 */
using System;
using System.Drawing;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Cameras;
using EvraRen.UI.Base.Properties;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.HUDs;
using OpenGLCanvas2DProps.Overlays;
using OpenGLCanvasBase;

namespace EvraRen.UI.Base.Controls.Overlays
{
    public sealed class MergedImageOverlay
    {
        private const int QualityFactor = 100; //pixel rows/cols in smaller dim, square pixel assumption
        private readonly ImageStitchingOverlay _overlay;
        /// <summary>
        /// Starts empty so the FrameResolution setter's rebuild loop does nothing before
        /// SetCameraCount runs.
        /// </summary>
        private CoordinateSystem2D[] _coordinateSystems = new CoordinateSystem2D[0];
        private Size _frameResolution;
        private readonly MessageHud _messageHud;

        public MergedImageOverlay(OpenGLCanvas2D glCanvas)
        {
            _overlay = new ImageStitchingOverlay(glCanvas, false, 0)
            {
                PseudoColorsTexture = OpenGLCanvasHelper.GetPseudoColorsTexture()
            };
            // Any property change on the stitching overlay repaints the canvas.
            _overlay.PropertyChanged += (s, e) => { glCanvas.RefreshWindow(); };
            glCanvas.RegisterOverlay(_overlay);

            _messageHud = new MessageHud(glCanvas, false) { EmSize = 40, TextColor = Color.LightGray };
            glCanvas.RegisterOverlay(_messageHud);
        }

        public event EventHandler PropertyChanged
        {
            add { _overlay.PropertyChanged += value; }
            remove { _overlay.PropertyChanged -= value; }
        }

        public bool Visible
        {
            get { return _overlay.Visible; }
            private set { _overlay.Visible = value; }
        }

        public bool Inverted
        {
            get { return _overlay.Inverted; }
            set { _overlay.Inverted = value; }
        }

        public bool Clippings
        {
            get { return _overlay.Clippings; }
            set { _overlay.Clippings = value; }
        }

        public Size FrameResolution
        {
            get { return _frameResolution; }
            set
            {
                // An unchanged size skips the rebuild; a new size rebuilds every camera's grid.
                if (_frameResolution == value)
                    return;
                _frameResolution = value;
                for (int i = 0; i < _coordinateSystems.Length; i++)
                    UpdateImageGridDataIfAble(i);
            }
        }

        public DoublePoint TopLeft
        {
            get { return (DoublePoint)_overlay.TopLeft; }
        }

        public DoublePoint Size
        {
            get { return new DoublePoint(_overlay.OverlaySize.Width, _overlay.OverlaySize.Height); }
        }

        public void SetCameraCount(int cameraCount)
        {
            // Replaces the array, so all previously set coordinate systems are dropped.
            _coordinateSystems = new CoordinateSystem2D[cameraCount];
            _overlay.Reinit(cameraCount);
        }

        public void UpdateCoordinateSystem(int index, CoordinateSystem2D coordSystem)
        {
            _coordinateSystems[index] = coordSystem;
            UpdateImageGridDataIfAble(index);
        }

        public void UpdateDisplayedImage(int index, CameraFrameData frame)
        {
            if (frame != null && frame.Data != null)
            {
                // The current texture is handed to GetOrUpdateTexture together with the frame, and
                // the result replaces it for this camera.
                CountedRef<ManagedTexture> textureRef = _overlay.GetImageTexture(index);
                textureRef = OpenGLCanvasHelper.GetOrUpdateTexture(frame, textureRef);
                _overlay.SetImageTexture(index, textureRef);
            }
            else
                _overlay.SetImageTexture(index, null);

            // Visibility and the HUD message both follow whether the overlay is active after this
            // change.
            Visible = _overlay.Active;
            _messageHud.Message = _overlay.Active ? string.Empty : UIBaseResources.imageNotFound;
        }

        public void Clear()
        {
            // Setting an empty resolution first means grid rebuilds stay off until a new
            // resolution is set; the camera count is kept.
            FrameResolution = System.Drawing.Size.Empty;

            for (int i = 0; i < _coordinateSystems.Length; i++)
            {
                _coordinateSystems[i] = null;
                _overlay.SetImageTexture(i, null);
            }
        }

        private void UpdateImageGridDataIfAble(int index)
        {
            if (FrameResolution.IsEmpty)
                return;

            var coordSystem = _coordinateSystems[index];

            if (coordSystem == null || coordSystem.Default)
            {
                // The default mapping stretches the whole texture over one frame-sized quad whose
                // left edge sits at Width * index - 0.5, so for 640x480 frames camera 2 starts at
                // x = 1279.5.
                var texCoords = new PointF?[,] {
                    { new PointF(0, 0), new PointF(1, 0) },
                    { new PointF(0, 1), new PointF(1, 1) } };
                _overlay.SetImageGridData(index, texCoords, Point.Empty,
                    new PointF(-0.5f + FrameResolution.Width * index, -0.5f),
                    new PointF(FrameResolution.Width, 0), new PointF(0, FrameResolution.Height));
                return;
            }

            // Sample spacing in mm: the smaller frame dimension is split into QualityFactor steps
            // and converted with the px-to-mm ratio. Integer division happens first, so 1920x1080
            // gives 1080 / 100 = 10 px, then times the ratio; frames whose smaller dimension is
            // under 100 px use a step of one pixel.
            double savedStepSize = Math.Max(1, Math.Min(FrameResolution.Width, FrameResolution.Height) / QualityFactor) * coordSystem.PxToMmRatio;

            // Centre pixel, rounded up: 1920x1080 gives (960, 540) and 641 wide gives 321.
            int startX = (FrameResolution.Width + 1) / 2, startY = (FrameResolution.Height + 1) / 2;
            DoublePoint startPointMm = coordSystem.ConvertPxToMm(new DoublePoint(startX, startY));
            // The direction probe moves one pixel right, or diagonally right and down when
            // calibration is active and the larger centre coordinate is below the smaller one
            // times sqrt 2: (960, 540) stays horizontal since 960 >= 763.7, while (320, 240) goes
            // diagonal since 320 < 339.4.
            DoublePoint stepSize = coordSystem.ConvertPxToMm(new DoublePoint(startX + 1,
                coordSystem.CameraCalibration != null && coordSystem.CameraCalibrationActive &&
                Math.Max(startX, startY) < Math.Sqrt(2 * Math.Pow(Math.Min(startX, startY), 2))
                ? startY + 1 : startY)) - startPointMm;
            // After scaling, stepSize is the column step in mm, and its perpendicular (-Y, X) is
            // the row step used below.
            stepSize = stepSize.GetNormalized() * savedStepSize;

            // Spans to the left and right along the column step and upward and downward along the
            // perpendicular; the origin node itself is added once, giving the +1 in the sizes.
            int gridWidth1 = ComputeGridSpanFromOrigin(coordSystem, startPointMm, -stepSize.X, -stepSize.Y);
            int gridWidth2 = ComputeGridSpanFromOrigin(coordSystem, startPointMm, stepSize.X, stepSize.Y);
            int gridHeight1 = ComputeGridSpanFromOrigin(coordSystem, startPointMm, stepSize.Y, -stepSize.X);
            int gridHeight2 = ComputeGridSpanFromOrigin(coordSystem, startPointMm, -stepSize.Y, stepSize.X);
            int gridWidth = gridWidth1 + gridWidth2 + 1, gridHeight = gridHeight1 + gridHeight2 + 1;
            PointF?[,] texCoordsList = new PointF?[gridHeight, gridWidth];
            for (int j = 0; j < gridHeight; j++)
            {
                // Row and column offsets are relative to the origin node at (gridHeight1,
                // gridWidth1), the same index later passed to SetImageGridData.
                int j1 = j - gridHeight1;
                DoublePoint stepSizeY = new DoublePoint(-stepSize.Y * j1, stepSize.X * j1);
                for (int i = 0; i < gridWidth; i++)
                {
                    int i1 = i - gridWidth1;
                    DoublePoint pointMm = new DoublePoint(stepSize.X * i1, stepSize.Y * i1) + stepSizeY + startPointMm;
                    DoublePoint pointPx = coordSystem.ConvertMmToPx(pointMm) + new DoublePoint(0.5, 0.5);
                    // Adding half a pixel and dividing by size + 1 maps pixel -0.5 to 0 and, for
                    // width 640, pixel 639.5 to 640/641, just under 1.
                    texCoordsList[j, i] = new PointF((float)pointPx.X / (FrameResolution.Width + 1), (float)pointPx.Y / (FrameResolution.Height + 1));
                }
            }
            // A node is dropped only when it and all four diagonal neighbours fall outside [0, 1).
            // Nodes nulled earlier in this pass were themselves outside, so reading them as null
            // leaves the result unchanged.
            for (int j = 0; j < gridHeight; j++)
            {
                for (int i = 0; i < gridWidth; i++)
                {
                    PointF? texCoords = texCoordsList[j, i];
                    PointF? texCoords1 = j > 0 && i > 0 ? texCoordsList[j - 1, i - 1] : null;
                    PointF? texCoords2 = j > 0 && i < gridWidth - 1 ? texCoordsList[j - 1, i + 1] : null;
                    PointF? texCoords3 = j < gridHeight - 1 && i > 0 ? texCoordsList[j + 1, i - 1] : null;
                    PointF? texCoords4 = j < gridHeight - 1 && i < gridWidth - 1 ? texCoordsList[j + 1, i + 1] : null;

                    bool valid = texCoords.Value.X >= 0 && texCoords.Value.X < 1 && texCoords.Value.Y >= 0 && texCoords.Value.Y < 1;
                    bool valid1 = texCoords1 != null && texCoords1.Value.X >= 0 && texCoords1.Value.X < 1 && texCoords1.Value.Y >= 0 && texCoords1.Value.Y < 1;
                    bool valid2 = texCoords2 != null && texCoords2.Value.X >= 0 && texCoords2.Value.X < 1 && texCoords2.Value.Y >= 0 && texCoords2.Value.Y < 1;
                    bool valid3 = texCoords3 != null && texCoords3.Value.X >= 0 && texCoords3.Value.X < 1 && texCoords3.Value.Y >= 0 && texCoords3.Value.Y < 1;
                    bool valid4 = texCoords4 != null && texCoords4.Value.X >= 0 && texCoords4.Value.X < 1 && texCoords4.Value.Y >= 0 && texCoords4.Value.Y < 1;

                    if (!valid && !valid1 && !valid2 && !valid3 && !valid4)
                        texCoordsList[j, i] = null;
                }
            }

            _overlay.SetImageGridData(index, texCoordsList, new Point(gridWidth1, gridHeight1), startPointMm.ToPointF(), stepSize.ToPointF());

        }

        /// <summary>
        /// Counts mm steps from the start point until the mapped pixel leaves the frame by more
        /// than half a pixel, or until one step shrinks below 10% of the first step's pixel length.
        /// The count includes the first step that lands outside, so each span reaches one node past
        /// the frame edge, and the result is at least 1.
        /// </summary>
        private int ComputeGridSpanFromOrigin(IMmToPxConverter pointConverter,
            DoublePoint startPointMm, double stepXMm, double stepYMm)
        {
            int gridSpan = 0;
            DoublePoint pointMm = startPointMm;
            DoublePoint pointPx = pointConverter.ConvertMmToPx(startPointMm);
            double meanPointStepSizePx = 0;
            do
            {
                ++gridSpan;
                pointMm = new DoublePoint(pointMm.X + stepXMm, pointMm.Y + stepYMm);
                DoublePoint pointOrigPx = pointConverter.ConvertMmToPx(pointMm);
                double pointStepSizePx = pointOrigPx.DistanceTo(pointPx);
                // Only the first step's pixel length is stored as the reference, unless that
                // length was zero.
                if (Math.Abs(meanPointStepSizePx) < double.Epsilon)
                    meanPointStepSizePx = pointStepSizePx;
                if (pointStepSizePx < meanPointStepSizePx * 0.1)
                    break;
                pointPx = pointOrigPx;
            } while (pointPx.X > -0.5 && pointPx.X < FrameResolution.Width + 0.5 &&
                     pointPx.Y > -0.5 && pointPx.Y < FrameResolution.Height + 0.5);
            return gridSpan;
        }
    }
}
