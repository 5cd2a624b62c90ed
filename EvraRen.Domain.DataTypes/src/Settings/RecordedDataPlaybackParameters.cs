/*
 * Holds playback settings for recorded data: the frame rate and whether only computed frames are
 * played. The frame rate may be stored under either of two member names. The deserialization hooks
 * set defaults, move a legacy value into the current one, and replace an out-of-range rate with
 * 10.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    public class RecordedDataPlaybackParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Written only when nonzero, because EmitDefaultValue is false; once its value has been
        /// moved into _fps it becomes 0 and is left out.
        /// </summary>
        [DataMember(Name = "Fps", EmitDefaultValue = false)]
        private float _legacyFps;

        [DataMember(Name = "FPS")]
        private float _fps;
        
        public RecordedDataPlaybackParameters()
        {
            this.Initialize();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Old data holding Fps 25 and no FPS gives _fps 25. Old data holding 100 is moved too,
            // then fails the range check below, leaving 10.
            if (_legacyFps > 0)
            {
                _fps = _legacyFps;
                _legacyFps = 0;
            }
            // Fields are written directly during deserialization, bypassing the setter, so the
            // range check is repeated here.
            if (!IsValidFps(this.Fps))
            {
                Fps = 10.0F;
            }
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize();
        }

        private void Initialize()
        {
            Fps = 10.0F;
            PlayOnlyComputedFrames = true;   
        }

        [LocalizedDisplayName(ResourceType.Settings, "recordedDataPlaybackFps")]
        [LocalizedDescription(ResourceType.Settings, "recordedDataPlaybackFpsDesc")]
        public float Fps
        {
            get
            {
                return this._fps;
            }

            set
            {
                if (!IsValidFps(value))
                {
                    throw new ArgumentOutOfRangeException(
                        Properties.Settings.recordedDataPlaybackFps,
                        Properties.Settings.recordedDataPlaybackFpsCondition);
                }
                this._fps = value;
            }
        }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "playOnlyComputedFrames")]
        [LocalizedDescription(ResourceType.Settings, "playOnlyComputedFramesDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool PlayOnlyComputedFrames { get; set; }

        /// <summary>
        /// Gets a boolean value indicating whether fps is positive and
        /// does not exceed max_fps = 66.6 [1/s].
        /// </summary>
        private static bool IsValidFps(float fps)
        {
            return fps > 0.0F && fps <= 66.6;
        }
    }
}
