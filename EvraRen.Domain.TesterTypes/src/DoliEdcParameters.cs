/*
 * Holds the device id, setup number and version text for one device, with resource-based display
 * names; the constructor starts at device 0, setup 1 and a fixed version string.
 */
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    public class DoliEdcParameters : MemberwiseEqualityAndClonableObject
    {
        public DoliEdcParameters()
        {
            DeviceId = 0;
            SetupNumber = 1;
            Version = "2.81";
        }

        [LocalizedDisplayName("version")]
        [LocalizedDescription("versionDesc")]
        public string Version { get; set; }
        
        [LocalizedDisplayName("deviceId")]
        [LocalizedDescription("deviceIdDesc")]
        public int DeviceId { get; set; }

        [LocalizedDisplayName("setupNumber")]
        [LocalizedDescription("setupNumberDesc")]
        public int SetupNumber { get; set; }
    }
}
