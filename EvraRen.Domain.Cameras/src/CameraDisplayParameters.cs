/*
 * Display setting for the default camera frame rate, defaulting to 5 FPS with a minimum of 1;
 * equality and cloning come from the memberwise base class.
 */
using System;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
    public class CameraDisplayParameters : MemberwiseEqualityAndClonableObject
    {
        private decimal _defaultCameraFPS;
        
        public CameraDisplayParameters()
        {
            DefaultCameraFPS = 5;
        }

        [LocalizedDisplayName("cameraDefaultFPS")]
        [LocalizedDescription("cameraDefaultFPSDesc")]
        public decimal DefaultCameraFPS
        {
            get { return _defaultCameraFPS; }
            set
            {
                // The constructor assigns through this setter, so the default value is checked as
                // well.
                if (value < 1M)
                {
                    throw new ArgumentOutOfRangeException("value", "Value must be at least 1 FPS.");
                }
                _defaultCameraFPS = value;
            }
        }
    }
}
