using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
    /// <summary>
    /// Immutable struct to hold the minimal identification details of a camera. These details
    /// can be stored persistently and read prior to camera initialization, i.e. prior to the
    /// CameraId being available.
    /// </summary>
    [ImmutableObject(true)]
    [DataContract]
    public class DeviceCameraIdAndType
    {
        /// <summary>
        /// Rejects a null id so Equals, GetHashCode and ToString can rely on CameraId being set.
        /// </summary>
        public DeviceCameraIdAndType(ActiveCameraDeviceBrandType brandType, string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            BrandType = brandType;
            CameraId = id;
        }

        [DataMember]
        public ActiveCameraDeviceBrandType BrandType { get; private set; }

        /// <summary>
        /// The ID (aka serial number/GUID) of the camera, for cases in which that it is available.
        /// </summary>
        [DataMember]
        public string CameraId { get; private set; }

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // Deserialization skips the constructor, so a missing or null CameraId is turned into
            // an empty string here to keep GetHashCode from throwing.
            if (CameraId == null)
            {
                CameraId = string.Empty;
            }
        }

        public override string ToString()
        {
            // Example: id "123" with a brand whose description is "Basler" gives "123[Basler]".
            return CameraId + "[" + BrandType.GetDescription() + "]";
        }

        public override bool Equals(object obj)
        {
            var other = obj as DeviceCameraIdAndType;
            if (other == null)
            {
                return false;
            }
            // Equality is by brand and id only, so a DeviceCameraInfo equals any identity object
            // with the same pair, whatever its name, availability or AOI.
            return BrandType == other.BrandType && CameraId == other.CameraId;
        }

        public override int GetHashCode()
        {
            // Matches Equals by combining the same two fields, which keeps hashed collections
            // consistent.
            return BrandType.GetHashCode() ^ CameraId.GetHashCode();
        }
    }

    /// <summary>
    /// Immutable struct to hold all identification details of a camera.
    /// </summary>
    [DataContract]
    public class DeviceCameraInfo: DeviceCameraIdAndType
    {
        /// <summary>
        /// Each camera is treated as essential by default, and an empty AOI means no region has
        /// been set.
        /// </summary>
        public DeviceCameraInfo(ActiveCameraDeviceBrandType brandType, string id, bool available = true, string name = "", bool isNullCamera = false, decimal fps = 0m) : base(brandType, id)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            IsAvailable = available;
            CameraName = name;
            IsNullCamera = isNullCamera;
            RequestedFPS = fps;
            // This value is not written by the serializer's defaults, so a deserialized instance
            // gets whatever the data holds rather than this default.
            IsEssential = true;
            AOI = Rectangle.Empty;
        }

        /// <summary>
        /// Whether the camera is available - for reporting to the UI only the availability of the camera.
        /// </summary>
        [DataMember]
        public bool IsAvailable { get; private set; }

        /// <summary>
        /// The camera's name.
        /// </summary>
        [DataMember]
        public string CameraName { get; private set; }

        /// <summary>
        /// Whether the camera has been initialized as a null camera.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsNullCamera { get; private set; }

        /// <summary>
        /// FPS setting requested by the player for the camera.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public decimal RequestedFPS { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal ShutterMs { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? GainIso { get; set; }

        /// <summary>
        /// Whether the camera is an essential camera with respect to the rest of the system setup. If it is, the system is considered to be disabled when
        /// this camera exists but has failed to initialize. If it's a non-essential device, then the system is considered to be enabled so long as other
        /// essential cameras have been found, even if this one failed to initialize.
        /// </summary>
        [DataMember]
        public bool IsEssential { get; set; }

        /// <summary>
        /// The camera's current AOI (in image pixel coordinates).
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Rectangle AOI { get; set; }

        /// <summary>
        /// Information about the thermal conditions for thermal cameras.
        /// </summary>
        [DataMember]
        public ThermalCameraInfo ThermalCameraInfo { get; set; }

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // Same null guard as the base class, for the name, because the constructor is not run
            // during deserialization.
            if (CameraName == null)
            {
                CameraName = string.Empty;
            }
        }

        public override string ToString()
        {
            return CameraName + " (SN: " + CameraId + ")";
        }
    }

    /// <summary>
    /// Information about the thermal conditions for thermal cameras.
    /// </summary>
    [DataContract]
    public class ThermalCameraInfo
    {
        public ThermalCameraInfo(RangeD shownTemperatures, string calibrationFilePath)
        {
            ShownTemperatures = shownTemperatures;
            CalibrationFilePath = calibrationFilePath;
        }

        [DataMember]
        public RangeD ShownTemperatures { get; private set; }
        [DataMember]
        public string CalibrationFilePath { get; private set; }
        /// <summary>
        /// DefaultValue only labels the value for designers and does not set it, so a freshly
        /// constructed instance holds 0 here, not 1 or 20.
        /// </summary>
        [DataMember(EmitDefaultValue = false), DefaultValue(1)]
        public double Emissivity { get; set; }
        [DataMember(EmitDefaultValue = false), DefaultValue(20)]
        public double AmbientTemperature { get; set; }
        [DataMember(EmitDefaultValue = false), DefaultValue(1)]
        public double Transmittance { get; set; }
        [DataMember(EmitDefaultValue = false), DefaultValue(20)]
        public double AtmosphereTemperature { get; set; }
    }
}
