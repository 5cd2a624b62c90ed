/*
 * Serializable synchronization settings: the sync mode, defaulting to master-slave, and the master
 * camera id, defaulting to empty.
 */
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
    [DataContract]
    public class CameraSyncParameters
    {
        public CameraSyncParameters()
        {
            Mode = CameraSyncMode.MasterSlave;
            MasterCameraId = string.Empty;
        }

        [DataMember]
        public CameraSyncMode Mode { get; set; }

        [DataMember]
        public string MasterCameraId { get; set; }
    }
}
