/*
 * Declares the coordinate system window contract: it receives camera frames wrapped in CountedRef,
 * keypoints per camera index, a plane offset toggle, and a grid detection result that also carries
 * a failing camera index.
 */
using System;
using EvraRen.Domain.Cameras;
using EvraRen.Presenter.Base;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// Interface for the coordinate system window.
    /// </summary>
    public interface ICoordinateSystemView : IHideableWindowView, IDisposable
    {
        void DisplayImage(CountedRef<CameraFrameData> frameData);
        void SetPlaneOffsetDisabled(bool disabled);
        void SetGridImagesFound(bool good, int badCameraIndex);
        void SetKeypoints(int cameraIndex, CoordinateSystemKeypoints keypoints);
    }
}
