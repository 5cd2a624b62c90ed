/*
 * Pairs a required MeasuredData with an optional array of frame paths. Both are stored as data
 * contract members and exposed through read-only properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes;

namespace EvraRen.Domain.Repository
{
    /// <summary>
    /// Only the properties are read-only; the path array is stored without a copy, so the caller
    /// can still change its contents.
    /// </summary>
    [ImmutableObject(true)]
    [DataContract]
    public class FrameStorageData
    {
        [DataMember(Name = "FramePaths")]
        private readonly string[] _framePaths;

        /// <summary>
        /// A null framePaths is accepted, and then FramePaths returns null.
        /// </summary>
        public FrameStorageData(MeasuredData measuredData, string[] framePaths)
        {
            if (measuredData == null)
            {
                throw new ArgumentNullException("measuredData");
            }
            MeasuredData = measuredData;
            _framePaths = framePaths;
        }

        [DataMember]
        public MeasuredData MeasuredData { get; private set; }

        public IReadOnlyList<string> FramePaths
        {
            get { return _framePaths; }
        }
    }
}
