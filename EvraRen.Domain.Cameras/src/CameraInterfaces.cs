using System;
using System.Collections.Generic;
using System.Drawing;
using EvraRen.Domain.Cameras.Devices.HighSpeed;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
    public interface IDataFlowProvider
    {
        CameraDataFlowInfo GetEstimatedDataFlowInfo();
    }

    /// <summary>
    /// The settings of a camera, or of a group of cameras, as a scene shows them.
    /// </summary>
    public interface IPropertyCamera : IDataFlowProvider
    {
        DeviceCameraInfo DeviceCameraInfo { get; }
        CameraSupportedFeature SupportedFeaturesWhenOpen { get; }
        CameraSupportedFeature SupportedFeaturesWhenRunning { get; }
        DecimalValueAndRange ShutterMs { get; set; }
        DecimalValueAndRange GainISO { get; set; }
        DecimalValueAndRange FPS { get; set; }
        DecimalValueAndRangeItems HighSNR { get; set; }
        Rectangle AOI { get; set; }
        Size MaxFrameSize { get; }
        bool IsRunning { get; }
        void ShowConfigDialog();

        event EventHandler StartingOrStopping;
        event TypeSafePropertyChangedEventHandler<LiveCameraPropertyName> PropertyChanged;
    }

    /// <summary>
    /// A camera that delivers frames.
    /// </summary>
    public interface IPhysicalCamera : IPropertyCamera, IDisposable
    {
        bool IsOpen { get; }
        void OpenCamera();
        void CloseCamera();
        void RequestStart();
        void RequestStop();
        void SetComputerTimestampCorrectionEnabled(bool enabled);

        event EventHandler<CameraSingleFrameEventArgs> NewFrame;
    }

    /// <summary>
    /// The cameras of one scene, set as one.
    /// </summary>
    public interface IPropertyCameras : IPropertyCamera
    {
        /// <summary>
        /// The member cameras; the group's own properties set them as one.
        /// </summary>
        IReadOnlyList<IPropertyCamera> Cameras { get; }
        IInfraCamera InfraCamera { get; }
        void ChangeMasterCameraInGroup(string cameraId);
        bool ContainsMasterCamera(string cameraId);
    }

    public interface IHardwareSynchronizable
    {
        CameraSyncMode SupportedSyncModes { get; }
        void SetFwBusSyncOn(bool broadcast);
        void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars);
        void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars);
        void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars);
        void SetSyncOff();
    }

    public interface ISoftwareSynchronizable
    {
        void SetSoftwareSync(int acquisitionFrameCount);
        void GenerateSoftwareTrigger();
    }

    /// <summary>
    /// A Camera Link camera: set through its serial port, its frames come from a frame grabber.
    /// </summary>
    public interface ICameraLinkCamera : IPropertyCamera, IHardwareSynchronizable
    {
        string SerialPortName { get; }
        bool SupportsDataFlowEvaluation { get; }
        /// <summary>
        /// A Camera Link camera is not an IPhysicalCamera, so it declares its own open and close.
        /// Its frames reach the program through the frame grabber that takes it.
        /// </summary>
        void OpenCamera();
        void CloseCamera();
    }

    public interface ICameraLinkFrameGrabber
    {
        /// <summary>
        /// True when this grabber takes the camera. CameraLibrary then removes the camera from the
        /// waiting list and keeps the grabber, not the camera, as the library's camera.
        /// </summary>
        bool TryAssociateCamera(ICameraLinkCamera camera);
    }

    /// <summary>
    /// A thermal camera.
    /// </summary>
    public interface IInfraCamera : IPropertyCamera
    {
        /// <summary>
        /// ShownTemperatures is a range chosen within SupportedTemperatures.
        /// </summary>
        RangeD SupportedTemperatures { get; }
        RangeD ShownTemperatures { get; set; }
        double Emissivity { get; set; }
        double AmbientTemperature { get; set; }
        double Transmittance { get; set; }
        double AtmosphereTemperature { get; set; }
        string UsedCalibrationFilePath { get; }
        void LoadCalibration(string path);

        event EventHandler<InfraCameraPropertyName> InfraPropertyChanged;
    }

    /// <summary>
    /// The high-speed cameras of an opened set, recording as one.
    /// </summary>
    public interface IHighSpeedCameraGroup : IDataFlowProvider, IDisposable
    {
        event EventHandler<FramesExposedEventArgs> FramesExposed;
        /// <summary>
        /// One rate for the whole group, not one per camera.
        /// </summary>
        DecimalValueAndRange FPS { get; set; }
        int CameraCount { get; }
        int MaxSequenceLength { get; }
        void ReadyCameraRecording(int sequenceLength, int preTriggerLength);
        void TriggerCameraRecording();
        void CancelCameraRecording();
        DisposableIList<CountedRef<CameraFrameData>> RetrieveHSFrames(IReadOnlyList<int> frameNumbers);
        /// <summary>
        /// cameraIndex counts from 0 up to CameraCount - 1.
        /// </summary>
        CountedRef<CameraFrameData> RetrieveHSFrame(int frameNumber, int cameraIndex);
    }
}
