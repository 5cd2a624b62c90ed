using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Panels.Views;

namespace EvraRen.Tests.PresenterBase
{
    /// <summary>
    /// The merged canvas panel as the test gives it to MergedGLCanvasMonoPresenter: it keeps the
    /// pixels of the camera frame it is given and hands them back as the displayed image.
    /// </summary>
    internal sealed class CanvasTestView : TestView, IMergedGLCanvasPanelView
    {
        private readonly object _lock = new object();
        private CameraFrameData _frame;

        public CanvasTestView()
            : base(new WindowId(typeof(ICommonApplicationMainView), 0, 1, SceneGroupConfigType.Mono, 0))
        {
        }

        /// <summary>The first pixel of each frame the presenter set, in order.</summary>
        public readonly List<byte> ShownFirstPixels = new List<byte>();

        public int ReferenceDataShown { get; private set; }

        public bool VideoSavingEnabled { get; private set; }

        public Size GetDisplayedImageSize
        {
            get { lock (_lock) return _frame == null ? Size.Empty : new Size(_frame.Width, _frame.Height); }
        }

        public Bitmap AcquireDisplayedImage(bool includeAlphaChannelToRGB)
        {
            lock (_lock)
            {
                if (_frame == null)
                    return null;
                Bitmap bitmap = CameraFrameData.CreateBitmap(_frame.Width, _frame.Height);
                CameraFrameData.CopyDataToBitmap(_frame.Width, _frame.Data, bitmap);
                return bitmap;
            }
        }

        public void SetCameraFrameData(CameraFrameData[] frames)
        {
            lock (_lock)
            {
                _frame = frames.Single();
                if (_frame != null)
                    ShownFirstPixels.Add(_frame.Data[0]);
            }
        }

        public void ShowReferenceTrackedData(ReferenceTrackedData trackedDataPx, GraphFrameData graphDataMm) { ReferenceDataShown++; }
        public void ShowDeformedTrackedData(DeformedTrackedData trackedDataPxOrMm, GraphFrameData graphDataMm, bool isReference) { ReferenceDataShown += isReference ? 1 : 0; }
        public void SetVideoSavingEnabled(bool value) { VideoSavingEnabled = value; }
        public bool IsReferenceFrameLocked { set { } }
        public void SetMetrologyToolEnabled(bool value) { }
        public bool IsCoordinateSystemBtnEnabled { set { } }
        public bool IsCoordinateSystemBtnChecked { set { } }
        public void SetStopVideoVisible(bool visible) { }
        public bool OverlayInteractivityEnabled { set { } }
        public void SetVectorMultiplier(float vectorMultiplier, bool refreshCanvas) { }
        public void SetColorScheme(uint[] colorScale, bool refreshCanvas) { }
        public bool ArePrimitivesAdded { set { } }
        public void RestoreCameraParameters(CameraUIParameters cameraParams) { }
        public void InitReferenceData(params ReferenceTrackedData[] trackedDataPx) { }
        public void SetCoordinateSystem2D(int index, CoordinateSystem2D coordSystem, bool mappingChanged, bool refreshCanvas) { }
        public void ResetScaleRange() { }
        public void RefreshCanvas() { }
        public void SetTemplateSize(Size templateSize, Size widthTemplateSize) { }
    }

    /// <summary>The IO services panel as the test gives it to IOServicesPanelPresenter: it records what it is told.</summary>
    internal sealed class ServicesPanelTestView : TestView, IOServicesPanelView
    {
        public readonly ConcurrentQueue<IReadOnlyList<IService>> ShownLists = new ConcurrentQueue<IReadOnlyList<IService>>();
        public int Invalidations;

        public ServicesPanelTestView()
            : base(WindowId.CreateDefaultByType<ICommonApplicationMainView>())
        {
        }

        public void UpdateUIServiceList(IReadOnlyList<IService> services) { ShownLists.Enqueue(services.ToArray()); }
        public void InvalidateUIServiceList() { System.Threading.Interlocked.Increment(ref Invalidations); }
        public void UpdateStartStopButton() { }
    }
}
