/*
 * Holds one camera's per-frame ImageTrackedData slots together with its ReferenceTrackedData, plus
 * optional marker, neck and pattern-quality helpers. Initialize builds the helpers that the flags
 * request, hands them to the reference data and may run only once; UpdateFrame then passes each
 * new frame to every helper that exists, and Dispose releases them. Only ReferenceData,
 * UIParameters and FrameResolution are data members. The per-frame list is not serialized, so
 * after deserialization it must be supplied through SetValuesOnDeserialized before the computed
 * data is used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Trackers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository
{
    [DataContract]
    public class CameraStorage : ICameraStorage, IUIParametersStorage, IDisposable
    {
        // List of ImageTrackedData for each frame.
        private List<ImageTrackedData> _computedImageData;
        /// <summary>
        /// Set by Initialize so that a second call throws; nothing resets it, not even Dispose.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// The three helpers stay null unless the matching flag was passed to Initialize, and
        /// Dispose sets them back to null, so every use checks for null first.
        /// </summary>
        private MarkerDetector _markerDetector;
        private NeckTrackerInitializer _neckGaugeInitializer;
        private PatternQualityEvaluator _patternQualityEvaluator;

        /// <summary>
        /// The explicit contract name keeps the serialized element name fixed even if the field is
        /// renamed.
        /// </summary>
        [DataMember(Name = "ReferenceData")]
        private ReferenceTrackedData _referenceData;

        /// <summary>
        /// Zero is allowed and gives an empty list; a negative length throws.
        /// </summary>
        public CameraStorage(int dataLength)
        {
            if (dataLength < 0)
            {
                throw new ArgumentException("dataLength");
            }
            // Fills the list with dataLength null slots, for example 3 gives [null, null, null].
            _computedImageData = new ImageTrackedData[dataLength].ToList();
            _referenceData = new ReferenceTrackedData();
        }

        #region ICameraStorage Implementation

        /// <summary>
        /// Exposes the live list rather than a copy, so later changes by the storage are visible
        /// through it.
        /// </summary>
        public IReadOnlyList<ImageTrackedData> ComputedImageData
        {
            get { return _computedImageData; }
        }

        public ReferenceTrackedData ReferenceData
        {
            get { return _referenceData; }
        }

        [DataMember(EmitDefaultValue = false)]
        public CameraUIParameters UIParameters { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Size FrameResolution { get; private set; }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            if (_markerDetector != null)
            {
                _markerDetector.Dispose();
                _markerDetector = null;
            }
            if (_neckGaugeInitializer != null)
            {
                _neckGaugeInitializer.Dispose();
                _neckGaugeInitializer = null;
            }
            if (_patternQualityEvaluator != null)
            {
                _patternQualityEvaluator.Dispose();
                _patternQualityEvaluator = null;
            }
        }

        #endregion

        /// <summary>
        /// Unlike ClearStorage, this passes the list to the ClearData extension instead of removing
        /// its entries.
        /// </summary>
        public void ClearData(bool recomputationRunning)
        {
            // Do not invalidate the resulting grid modifier while the recomputation is running.
            // Otherwise more grid marker could be created during this process.
            if (!recomputationRunning)
            {
                ReferenceData.ResultingGridModifier.Reset();
            }

            _computedImageData.ClearData();
        }

        /// <summary>
        /// Removes every entry, so Count becomes 0 and AllocateSingleDataStorage must add slots
        /// again before SetComputedImageData can succeed.
        /// </summary>
        public void ClearStorage(bool liveTestRunning)
        {
            // Do not invalidate the resulting grid modifier while the live test is running.
            // Otherwise more grid marker could be created during this process.
            if (!liveTestRunning)
            {
                ReferenceData.ResultingGridModifier.Reset();
            }

            _computedImageData.Clear();
        }

        /// <summary>
        /// Always resets the grid modifier, whatever operation is running.
        /// </summary>
        public void ReduceAndClearStorage(int newLength)
        {
            ReferenceData.ResultingGridModifier.Reset();
            _computedImageData.ReduceAndClearData(newLength);
        }

        /// <summary>
        /// Helpers whose flags are absent are passed to the reference data as null.
        /// </summary>
        internal void Initialize(IPxToMmPointConverter pointConverter, CameraStorageComputationObjects objs)
        {
            if (_initialized)
            {
                throw new InvalidOperationException("Object has already been initialized.");
            }
            if (objs.HasFlag(CameraStorageComputationObjects.MarkerDetector))
            {
                _markerDetector = new MarkerDetector();
            }
            if (objs.HasFlag(CameraStorageComputationObjects.NeckTrackerInitializer))
            {
                _neckGaugeInitializer = new NeckTrackerInitializer();
            }
            if (objs.HasFlag(CameraStorageComputationObjects.PatternQualityEvaluator))
            {
                _patternQualityEvaluator = new PatternQualityEvaluator();
            }

            _referenceData.Initialize(_markerDetector, _neckGaugeInitializer, _patternQualityEvaluator, pointConverter);
            _initialized = true;
        }

        /// <summary>
        /// If the counted reference holds no value, FrameResolution keeps its previous size, but
        /// the reference is still passed on to each helper.
        /// </summary>
        internal void UpdateFrame(CountedRef<CameraFrameData> frame)
        {
            // set frame update also for this camera storage object
            CameraFrameData frameData = frame.GetValueOrNull();
            if (frameData != null)
            {
                FrameResolution = new Size(frameData.Width, frameData.Height);
            }

            if (_markerDetector != null)
            {
                _markerDetector.SetFrame(frame);
            }
            if (_neckGaugeInitializer != null)
            {
                _neckGaugeInitializer.SetFrame(frame);
            }
            if (_patternQualityEvaluator != null)
            {
                _patternQualityEvaluator.SetFrame(frame);
            }
        }

        /// <summary>
        /// Adds one empty slot at the end, so the new valid index is the old Count.
        /// </summary>
        internal void AllocateSingleDataStorage()
        {
            _computedImageData.Add(null);
        }

        /// <summary>
        /// Only existing slots can be filled. With Count 3, indexes 0 to 2 are accepted and 3
        /// throws IndexOutOfRangeException, so the list never grows here.
        /// </summary>
        internal void SetComputedImageData(int index, ImageTrackedData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if ((index < 0) || (index >= _computedImageData.Count))
            {
                throw new IndexOutOfRangeException("index");
            }
            _computedImageData[index] = data;
        }

        internal void SetValuesOnDeserialized(List<ImageTrackedData> computedImageData)
        {
            // Stores the caller's list itself, so later changes made through either reference are
            // shared.
            _computedImageData = computedImageData;
            ReferenceData.PolygonalAreaModifier.RefreshAllMissingGrids(); // grid points are not serialized
            // Runs after the grids have been refreshed, so the names are registered on the
            // completed reference data.
            ReferenceData.RegisterAllNames();
        }

        #region Serialization

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // Object may be deserialized from an older file version without reference data.
            if (_referenceData == null)
            {
                _referenceData = new ReferenceTrackedData();
            }
        }

        #endregion
    }
}
