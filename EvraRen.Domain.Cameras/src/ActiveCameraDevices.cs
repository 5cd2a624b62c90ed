/*
 * Keeps a set of enabled camera brands as one flag mask, together with the CameraLink settings.
 * Every brand has a bool property that reads or writes its own bit of that mask through SetFlag.
 * These properties carry localized display and converter attributes, so the object can be edited
 * property by property. The bulk methods only flip the bool properties they name. The camera
 * library reads the combined mask through EnabledBrands.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
    /// <summary>
    /// Allows to pick which underlying Camera SDKs are going to be enabled i.e. the vendor specific drivers
    /// to use, as well as which cameras are enabled.
    /// </summary>
    public class ActiveCameraDevices : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Holds every brand switch of this object. The bool properties keep no state of their own,
        /// so changing a bit here is the same as changing the matching property.
        /// </summary>
        private ActiveCameraDeviceBrandType _types;

        /// <summary>
        /// Builds the mask from the BrandType of each given id, merged with
        /// FlagEnumHelpers.EnumsBitOr. The mask then reflects only the brands of those cameras.
        /// Enumerable.Select throws ArgumentNullException when cameraIds is null.
        /// </summary>
        public ActiveCameraDevices(IEnumerable<DeviceCameraIdAndType> cameraIds)
            : this(FlagEnumHelpers.EnumsBitOr(cameraIds.Select(id => id.BrandType)))
        {
        }

        /// <summary>
        /// Takes the mask exactly as given. It also creates a fresh CameraLinkParameters, so both
        /// public constructors leave that property non-null.
        /// </summary>
        private ActiveCameraDevices(ActiveCameraDeviceBrandType types)
        {
            _types = types;
            CameraLinkParameters = new CameraLinkParameters();
        }

        /// <summary>
        /// The field starts as the enum's zero value. DisableAllCameras clears the regular and
        /// high-speed brands, and then AvtProsilica is switched on. Starting from zero, that leaves
        /// AvtProsilica as the only flag this constructor sets.
        /// </summary>
        public ActiveCameraDevices()
        {
            DisableAllCameras();

            AvtProsilicaDevices = true;
            CameraLinkParameters = new CameraLinkParameters();
        }

        /// <summary>
        /// The enabled brands, as the camera library reads them.
        /// </summary>
        internal ActiveCameraDeviceBrandType EnabledBrands
        {
            get { return _types; }
        }

        #region Conventional sensitivity devices

        /// <summary>
        /// Each bool property below has the same shape. The getter uses HasFlag, which is true only
        /// when every bit of that brand value is set. The setter sets or clears those bits. The
        /// attributes supply a resource key for the label and description, and an active/inactive
        /// converter for the value shown.
        /// </summary>
        [LocalizedDisplayName("avtprosilicaDevices")]
        [LocalizedDescription("avtprosilicaDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool AvtProsilicaDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.AvtProsilica); }
            set { SetFlag(ActiveCameraDeviceBrandType.AvtProsilica, value); }
        }

        [LocalizedDisplayName("avtCameraLinkDevices")]
        [LocalizedDescription("avtCameraLinkDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool AvtCameraLinkDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.AvtCameraLink); }
            set { SetFlag(ActiveCameraDeviceBrandType.AvtCameraLink, value); }
        }

        [LocalizedDisplayName("directShowDevices")]
        [LocalizedDescription("directShowDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool DirectShowDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.DirectShow); }
            set { SetFlag(ActiveCameraDeviceBrandType.DirectShow, value); }
        }

        [LocalizedDisplayName("norraTorFlyCapture2Devices")]
        [LocalizedDescription("norraTorFlyCapture2DevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool NorraTorFlyCapture2Devices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.NorraTorFlyCapture2); }
            set { SetFlag(ActiveCameraDeviceBrandType.NorraTorFlyCapture2, value); }
        }

        [LocalizedDisplayName("norraTorSpinnakerDevices")]
        [LocalizedDescription("norraTorSpinnakerDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool NorraTorSpinnakerDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.NorraTorSpinnaker); }
            set { SetFlag(ActiveCameraDeviceBrandType.NorraTorSpinnaker, value); }
        }

        [LocalizedDisplayName("baslerDevices")]
        [LocalizedDescription("baslerDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool BaslerDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.Basler); }
            set { SetFlag(ActiveCameraDeviceBrandType.Basler, value); }
        }

        [LocalizedDisplayName("idsDevices")]
        [LocalizedDescription("idsDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool IDSDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.IDS); }
            set { SetFlag(ActiveCameraDeviceBrandType.IDS, value); }
        }

        [LocalizedDisplayName("ptpDevices")]
        [LocalizedDescription("ptpDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool PTPDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.PTP); }
            set { SetFlag(ActiveCameraDeviceBrandType.PTP, value); }
        }

        #endregion Conventional sensitivity devices

        #region High-speed devices

        [LocalizedDisplayName("aosDevices")]
        [LocalizedDescription("aosDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool AOSDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.AOS); }
            set { SetFlag(ActiveCameraDeviceBrandType.AOS, value); }
        }

        [LocalizedDisplayName("evercam")]
        [LocalizedDescription("evercamDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool EvercamDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.Evercam); }
            set { SetFlag(ActiveCameraDeviceBrandType.Evercam, value); }
        }

        [LocalizedDisplayName("matrixVisionDevices")]
        [LocalizedDescription("matrixVisionDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool MatrixVisionDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.MatrixVision); }
            set { SetFlag(ActiveCameraDeviceBrandType.MatrixVision, value); }
        }

        [LocalizedDisplayName("saperaDevices")]
        [LocalizedDescription("saperaDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool SaperaDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.Sapera); }
            set { SetFlag(ActiveCameraDeviceBrandType.Sapera, value); }
        }

        [LocalizedDisplayName("sentechDevices")]
        [LocalizedDescription("sentechDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool SentechDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.Sentech); }
            set { SetFlag(ActiveCameraDeviceBrandType.Sentech, value); }
        }

        [LocalizedDisplayName("xenicsDevices")]
        [LocalizedDescription("xenicsDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool XenicsDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.Xenics); }
            set { SetFlag(ActiveCameraDeviceBrandType.Xenics, value); }
        }

        [LocalizedDisplayName("photronDevices")]
        [LocalizedDescription("photronDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool PhotronDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.Photron); }
            set { SetFlag(ActiveCameraDeviceBrandType.Photron, value); }
        }

        #endregion

        #region Ximea devices

        [LocalizedDisplayName("ximeaDevices")]
        [LocalizedDescription("ximeaDevicesDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool XimeaDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.Ximea); }
            set { SetFlag(ActiveCameraDeviceBrandType.Ximea, value); }
        }

        #endregion Ximea devices

        #region Fake devices

        /// <summary>
        /// The two fake-device switches use plain DisplayName and Description with fixed English
        /// text rather than localized resource keys.
        /// </summary>
        [DisplayName("Camera Fake")]
        [Description("Fake cameras replaying the images of CameraParameters' fake camera image folder.")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool RegularFakeDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.RegularFake); }
            set { SetFlag(ActiveCameraDeviceBrandType.RegularFake, value); }
        }

        [DisplayName("Camera Fake - HighSpeed")]
        [Description("High-speed fake cameras replaying the images of CameraParameters' fake camera image folder.")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool HighspeedFakeDevices
        {
            get { return _types.HasFlag(ActiveCameraDeviceBrandType.HighspeedFake); }
            set { SetFlag(ActiveCameraDeviceBrandType.HighspeedFake, value); }
        }

        #endregion Fake devices

        #region CameraLink only settings

        /// <summary>
        /// Not part of the flag mask. ExpandableObjectConverter lets a property grid expand this
        /// object into its own sub-properties.
        /// </summary>
        [LocalizedDisplayName("cameraLinkParameters")]
        [LocalizedDescription("cameraLinkParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CameraLinkParameters CameraLinkParameters { get; set; }

        #endregion

        /// <summary>
        /// OR sets the bits and AND with the complement clears them, so repeating a call changes
        /// nothing. For example, with a mask of AvtProsilica|Basler, SetFlag(Basler, false) leaves
        /// only AvtProsilica, and SetFlag(Basler, true) puts Basler back.
        /// </summary>
        private void SetFlag(ActiveCameraDeviceBrandType type, bool onNotOff)
        {
            if (onNotOff)
            {
                _types |= type;
            }
            else
            {
                _types &= ~type;
            }
        }

        /// <summary>
        /// Disables all supported Camera SDKs
        /// </summary>
        public void DisableAllCameras()
        {
            // Clears only the brands listed in the two Enable methods. AvtCameraLink, IDS,
            // Sentech, Xenics and both fake-device flags keep whatever value they had.
            EnableRegularCameras(false);
            EnableHighspeedCameras(false);
        }

        /// <summary>
        /// Enables all supported Camera SDKs
        /// </summary>
        public void EnableAllCameras()
        {
            // Turns on the same group of brands that DisableAllCameras turns off, and nothing
            // more.
            EnableRegularCameras(true);
            EnableHighspeedCameras(true);
        }

        /// <summary>
        /// Enables/disables Camera SDKs that support "regular" cameras (i.e. those with
        /// a lower max framerate).
        /// </summary>
        public void EnableRegularCameras(bool enabled)
        {
            // These nine setters each call SetFlag with one brand. The order has no effect on the
            // final mask.
            AvtProsilicaDevices = enabled;
            DirectShowDevices = enabled;
            NorraTorFlyCapture2Devices = enabled;
            NorraTorSpinnakerDevices = enabled;
            BaslerDevices = enabled;
            PTPDevices = enabled;
            SaperaDevices = enabled;
            MatrixVisionDevices = enabled;
            XimeaDevices = enabled;
        }

        /// <summary>
        /// Enables/disables Camera SDKs that support high framerate cameras (60fps and above,
        /// basically).
        /// </summary>
        public void EnableHighspeedCameras(bool enabled)
        {
            // Only these three brands are switched here, even though Sapera, Sentech, Xenics and
            // MatrixVision are declared under the high-speed region.
            AOSDevices = enabled;
            EvercamDevices = enabled;
            PhotronDevices = enabled;
        }
    }
}
