/*
 * Settings classes for several camera kinds. Each has localized property-grid names and
 * descriptions, constructor defaults, and memberwise equality and cloning from its base class. The
 * Ethernet, slave-trigger, master-trigger and DirectShow settings accept any value. The IDS
 * settings check ranges in their setters and throw ArgumentOutOfRangeException for values outside
 * them.
 */
using System;
using System.ComponentModel;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
    // Common camera parameters
    
    #region EthernetCameraParameters
    
    public class EthernetCameraParameters : MemberwiseEqualityAndClonableObject
    {
        public EthernetCameraParameters()
        {
            // 1500 bytes is the standard Ethernet MTU.
            NetworkPacketSizeMTU = 1500;
        }

        [LocalizedDisplayName("networkPacketSizeMTU")]
        [LocalizedDescription("networkPacketSizeMTUDesc")]
        public uint NetworkPacketSizeMTU { get; set; }
    }

    #endregion

    #region SlaveCameraTriggerParameters

    public class SlaveCameraTriggerParameters : MemberwiseEqualityAndClonableObject
    {
        public SlaveCameraTriggerParameters()
        {
            // Defaults to input pin 0 on the rising edge. Mode and CameraLinkSignalInput keep
            // their enum zero value, and EmitSwTriggerToHighspeedCameras starts false.
            InputPinNumber = 0;
            RisingNotFalling = true;
        }

        [LocalizedDisplayName("slaveCameraPinNumber")]
        [LocalizedDescription("slaveCameraPinNumberDescV2")]
        public int InputPinNumber { get; set; }

        [LocalizedDisplayName("slaveCameraInputPinPolarity")]
        [LocalizedDescription("slaveCameraInputPinPolarityDesc")]
        [TypeConverter(typeof(RisingFallingBooleanConverter))]
        public bool RisingNotFalling { get; set; }

        [LocalizedDisplayName("slaveCameraMode")]
        [LocalizedDescription("slaveCameraModeDesc")]
        public CameraTriggerMode Mode { get; set; }

        [LocalizedDisplayName("slaveCameraClSignalInput")]
        [LocalizedDescription("slaveCameraClSignalInputDesc")]
        public ClInputConnectorType CameraLinkSignalInput { get; set; }

        [LocalizedDisplayName("slaveCameraEmitSwTrigger")]
        [LocalizedDescription("slaveCameraEmitSwTriggerDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool EmitSwTriggerToHighspeedCameras { get; set; }
    }

    #endregion

    #region MasterCameraTriggerParameters

    public class MasterCameraTriggerParameters : MemberwiseEqualityAndClonableObject
    {
        public MasterCameraTriggerParameters()
        {
            // Defaults to pin 0, polarity false and a 50% duty cycle.
            PinNumber = 0;
            PinPolarity = false;
            PwmDutyCyclePercent = 50.0;
        }

        [LocalizedDisplayName("outputPinNumber")]
        [LocalizedDescription("outputPinNumberDescV2")]
        public int PinNumber { get; set; }

        [LocalizedDisplayName("outputPinPolarity")]
        [LocalizedDescription("outputPinPolarityDesc")]
        [TypeConverter(typeof(InvertedNotInvertedBooleanConverter))]
        public bool PinPolarity { get; set; }

        [LocalizedDisplayName("pwmDutyCyclePercent")]
        [LocalizedDescription("pwmDutyCyclePercentDesc")]
        public double PwmDutyCyclePercent { get; set; }
    }

    #endregion

    #region DirectShowCameraParameters

    public class DirectShowCameraParameters : MemberwiseEqualityAndClonableObject
    {
        public DirectShowCameraParameters()
        {
            // Defaults to maximum resolution on, with a default size of 640x480.
            UseMaxResolution = true;
            DefaultWidth = 640;
            DefaultHeight = 480;
        }

        [LocalizedDisplayName("useMaxResolution")]
        [LocalizedDescription("useMaxResolutionDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool UseMaxResolution { get; set; }

        [LocalizedDisplayName("defaultWidth")]
        [LocalizedDescription("defaultWidthDesc")]
        public int DefaultWidth { get; set; }

        [LocalizedDisplayName("defaultHeight")]
        [LocalizedDescription("defaultHeightDesc")]
        public int DefaultHeight { get; set; }
    }

    #endregion

    #region IDSCameraParameters

    public class IDSCameraParameters : MemberwiseEqualityAndClonableObject
    {
        private double _maximumFPSLimitPercent;
        private double _synchronizationFpsLimitPercent;
        private int _pixelClockTestingPeriodMs;
        private int _fallbackPixelClockMHz;
        
        public IDSCameraParameters()
        {
            // The constructor assigns through the checking setters, so each default must lie
            // inside its setter's range.
            MaximumFPSLimitPercent = 98.0;
            SynchronizationFpsLimitPercent = 100.0;
            UseOptimalPixelClock = true;
            PixelClockTestingPeriodMs = 5000;
            FallbackPixelClockMHz = 384;
        }

        [LocalizedDisplayName("maximumFPSLimit")]
        [LocalizedDescription("maximumFPSLimitDesc")]
        public double MaximumFPSLimitPercent
        {
            get { return _maximumFPSLimitPercent; }
            set
            {
                // The range is (0, 100]: 0 is rejected but 100 is allowed.
                if (value <= 0 || value > 100) throw new ArgumentOutOfRangeException("value");
                _maximumFPSLimitPercent = value;
            }
        }

        [LocalizedDisplayName("synchronizationFpsLimit")]
        [LocalizedDescription("synchronizationFpsLimitDesc")]
        public double SynchronizationFpsLimitPercent
        {
            get { return _synchronizationFpsLimitPercent; }
            set
            {
                // Unlike MaximumFPSLimitPercent, 0 is accepted here; the range is [0, 100].
                if (value < 0 || value > 100) throw new ArgumentOutOfRangeException("value");
                _synchronizationFpsLimitPercent = value;
            }
        }

        [LocalizedDisplayName("useOptimalPixelClock")]
        [LocalizedDescription("useOptimalPixelClockDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool UseOptimalPixelClock { get; set; }

        [LocalizedDisplayName("pixelClockTestingPeriod")]
        [LocalizedDescription("pixelClockTestingPeriodDesc")]
        public int PixelClockTestingPeriodMs
        {
            get { return _pixelClockTestingPeriodMs; }
            set
            {
                // Accepts 4000 to 20000 ms inclusive; the 5000 ms default lies inside.
                if (value < 4000 || value > 20000) throw new ArgumentOutOfRangeException("value");
                _pixelClockTestingPeriodMs = value;
            }
        }

        [LocalizedDisplayName("fallbackPixelClockMHz")]
        [LocalizedDescription("fallbackPixelClockMHzDesc")]
        public int FallbackPixelClockMHz
        {
            get { return _fallbackPixelClockMHz; }
            set
            {
                // Must be positive; the constructor default is 384.
                if (value <= 0) throw new ArgumentOutOfRangeException("value");
                _fallbackPixelClockMHz = value;
            }
        }
    }

    #endregion
}
