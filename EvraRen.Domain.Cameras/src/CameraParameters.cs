/*
 * Holds the settings applied to each camera: six sub-parameter objects for triggering, Ethernet,
 * DirectShow, IDS and display, plus a timestamp-correction flag, a frame buffer size and a fake
 * image folder. The attributes give each property its grid label, description and converter. The
 * fake image folder is the one that the fake-device switches in ActiveCameraDevices replay from.
 */
using System.ComponentModel;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
    /// <summary>
    /// Per-camera settings shown in a property grid; each sub-parameter object is created up front
    /// so the expandable editors never meet null.
    /// </summary>
    public class CameraParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// FakeCameraImageFolder and SystemTimestampCorrectionEnabled are not assigned here, so a
        /// new instance starts with the folder null rather than empty and timestamp correction off.
        /// </summary>
        public CameraParameters()
        {
            // Only this constructor fills these properties; the public setters take whatever a
            // caller assigns afterwards, including null.
            SlaveCameraTriggerParameters = new SlaveCameraTriggerParameters();
            MasterCameraTriggerParameters = new MasterCameraTriggerParameters();
            EthernetCameraParameters = new EthernetCameraParameters();
            DirectShowCameraParameters = new DirectShowCameraParameters();
            IDSCameraParameters = new IDSCameraParameters();
            CameraDisplayParameters = new CameraDisplayParameters();
            // Buffer holds one frame by default; any other value is left to callers, as no range
            // check is made here.
            CameraFrameInputBufferSize = 1;
        }

        #region Sub-parameters

        /// <summary>
        /// ExpandableObjectConverter lets the grid open this object and edit its own properties
        /// inline; the same holds for the five sub-parameter properties below.
        /// </summary>
        [LocalizedDisplayName("slaveCameraTriggerParameters")]
        [LocalizedDescription("slaveCameraTriggerParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public SlaveCameraTriggerParameters SlaveCameraTriggerParameters { get; set; }

        [LocalizedDisplayName("masterCameraTriggerParameters")]
        [LocalizedDescription("masterCameraTriggerParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public MasterCameraTriggerParameters MasterCameraTriggerParameters { get; set; }

        [LocalizedDisplayName("ethernetCameraParameters")]
        [LocalizedDescription("ethernetCameraParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public EthernetCameraParameters EthernetCameraParameters { get; set; }

        [LocalizedDisplayName("directShowCameraParameters")]
        [LocalizedDescription("directShowCameraParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DirectShowCameraParameters DirectShowCameraParameters { get; set; }

        [LocalizedDisplayName("idsCameraParameters")]
        [LocalizedDescription("idsCameraParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public IDSCameraParameters IDSCameraParameters { get; set; }

        [LocalizedDisplayName("cameraDisplayParameters")]
        [LocalizedDescription("cameraDisplayParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CameraDisplayParameters CameraDisplayParameters { get; set; }

        #endregion Sub-parameters

        /// <summary>
        /// Uses YesNoBooleanConverter, whereas the device switches in ActiveCameraDevices use
        /// ActiveInactiveBooleanConverter.
        /// </summary>
        [LocalizedDisplayName("systemTimestampCorrectionEnabled")]
        [LocalizedDescription("systemTimestampCorrectionEnabledDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool SystemTimestampCorrectionEnabled { get; set; }

        /// <summary>
        /// Has no TypeConverter attribute, so the grid edits it through the default integer
        /// converter, which accepts zero and negative numbers as well.
        /// </summary>
        [LocalizedDisplayName("cameraFrameInputBufferSize")]
        [LocalizedDescription("cameraFrameInputBufferSizeDesc")]
        public int CameraFrameInputBufferSize { get; set; }

        /// <summary>
        /// The folder whose numbered images the fake cameras replay; empty means no fake camera.
        /// </summary>
        [DisplayName("Fake camera image folder")]
        [Description("Folder of numbered images (000001.tif, 000002.tif, ...) that fake cameras replay. Each sub-folder holding images is one camera. Empty means none.")]
        public string FakeCameraImageFolder { get; set; }
    }
}
