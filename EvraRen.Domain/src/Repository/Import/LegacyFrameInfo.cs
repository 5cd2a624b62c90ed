/*
 * Maps a legacy serialized frame record onto the current camera frame info type. The serializer
 * matches stored files by these short contract names and this namespace, so changing them stops
 * those files from loading.
 */
using System;
using System.Runtime.Serialization;
using EvraRen.Domain.Cameras;

namespace EvraRen.Domain.Repository.Import
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.Cameras", Name="FI")]
    class LegacyFrameInfo
    {
        [DataMember(Name = "FI")]
        public int FrameId { get; private set; }

        [DataMember(Name = "RTS")]
        public double RelativeTimeSeconds { get; private set; }

        [DataMember(Name = "FBS")]
        public double FirewireBusSeconds { get; private set; }

        [DataMember(Name = "DT")]
        public DateTime DateTime { get; private set; }

        /// <summary>
        /// Passes the values to the constructor in this order: id, date-time, relative seconds,
        /// then bus seconds.
        /// </summary>
        public CameraFrameInfo ToCameraFrameInfo()
        {
            return new CameraFrameInfo(FrameId, DateTime, RelativeTimeSeconds, FirewireBusSeconds);
        }
    }
}
