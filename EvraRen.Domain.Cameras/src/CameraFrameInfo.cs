/*
 * Immutable record, serialized by data contract, of one frame's id, wall-clock date, computer
 * clock time in seconds and optional camera-internal time. Changes are made by cloning with one
 * time replaced or with both times offset. The same four fields are exported as CSV headers and
 * values in matching order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using EvraRen.Domain.Cameras.Properties;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
    [DataContract]
    [ImmutableObject(true)]
    public class CameraFrameInfo : ICsvExportable
    {
        public CameraFrameInfo(int frameId, DateTime dateTime, double computerClockTimeSeconds, double? cameraInternalTimeSeconds = null)
        {
            FrameId = frameId;
            DateTime = dateTime;
            ComputerClockTimeSeconds = computerClockTimeSeconds;
            CameraInternalTimeSeconds = cameraInternalTimeSeconds;
        }

        [DataMember]
        public int FrameId { get; private set; }

        [DataMember]
        public DateTime DateTime { get; private set; }
        
        /// <summary>
        /// Serialized under the name FrameRelativeTimeSeconds, so stored data uses that key rather
        /// than the property name.
        /// </summary>
        [DataMember(Name = "FrameRelativeTimeSeconds")]
        public double ComputerClockTimeSeconds { get; private set; }

        /// <summary>
        /// Omitted from serialized output when null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? CameraInternalTimeSeconds { get; private set; }

        /// <summary>
        /// Used to offset the frame times.
        /// </summary>
        public CameraFrameInfo CloneWithOffsettedTimes(double computerClockTimeOffset, double? cameraInternalTimeOffset)
        {
            // Nullable arithmetic makes the camera time null when either it or its offset is null.
            // A computer time of 12.5 with offset 2.5 becomes 10.0.
            return new CameraFrameInfo(
                FrameId,
                DateTime,
                ComputerClockTimeSeconds - computerClockTimeOffset,
                CameraInternalTimeSeconds - cameraInternalTimeOffset);
        }

        /// <summary>
        /// Updates the current timestamp with a specified one.
        /// Allows to <i>"jump back in time"</i>.
        /// </summary>
        internal CameraFrameInfo CloneWithChangedComputerTimeSeconds(double computerTimeSeconds)
        {
            // Used by CameraBase.FireNewFrameEvent to substitute the corrected computer timestamp.
            return new CameraFrameInfo(
                FrameId,
                DateTime,
                computerTimeSeconds,
                CameraInternalTimeSeconds);
        }

        public CameraFrameInfo CloneWithChangedCameraTimeSeconds(double? cameraTimeSeconds)
        {
            return new CameraFrameInfo(
                FrameId,
                DateTime,
                ComputerClockTimeSeconds,
                cameraTimeSeconds);
        }

        public IEnumerable<string> ExtractCsvHeaders()
        {
            return new[]
                   {
                       LiveCamera.frameId,
                       LiveCamera.absoluteTimestamp,
                       LiveCamera.computerClockTimeSeconds,
                       LiveCamera.cameraInternalTimeSeconds
                   };
        }

        public IEnumerable<string> ExtractCsvValues()
        {
            // A null camera time is exported as an empty string, since Nullable ToString returns
            // empty when there is no value.
            return new[]
                   {
                       FrameId.ToString(),
                       DateTime.ToString(CultureInfo.InvariantCulture),
                       ComputerClockTimeSeconds.ToStringWithPoint(),
                       CameraInternalTimeSeconds.ToString()
                   };
        }
    }
}
