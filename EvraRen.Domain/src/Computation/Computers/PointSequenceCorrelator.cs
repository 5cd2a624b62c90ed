/*
 * Tracks a fixed set of reference points from one camera's reference frame into later frames with
 * a 2D sequence correlator. The constructor reads the correlation options from settings and builds
 * the correlator through ReInitCorrelator, which subclasses may call again to swap the reference
 * frame. Correlate fills row 0 of ComputedImagePoints, one entry per reference point. With zero
 * points no options or correlator exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DigitalImageCorrelation;
using log4net;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Misc;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using SharedCvTypes;

namespace EvraRen.Domain.Computation.Computers
{
    internal class PointSequenceCorrelator : ICorrelator
    {
        private readonly ILog _log = LogManager.GetLogger(typeof (PointSequenceCorrelator));
        /// <summary>
        /// Stays null when there are no reference points, which is why Dispose checks it.
        /// </summary>
        private readonly CorrelationOptions2D _params;
        private readonly CancellationToken _cancellationToken = new CancellationToken();
        private readonly PointD[] _refPoints;
        private SequenceCorrelator2D _correlator;
        private CountedRef<CameraFrameData> _refFrameData;

        public PointSequenceCorrelator(CountedRef<CameraFrameData> refFrameData, DoublePoint[] refPoints)
        {
            // Kept because every rebuilt correlator starts again from these same coordinates.
            _refPoints = refPoints.ToArrayOfPointD();

            ComputedImagePoints = new[]
                                   {
                                       new DoublePoint[refPoints.Length]
                                   };
            // Single-camera correlation yields image points only, so there are no computed 3D
            // points.
            ComputedPoints = null;

            //there will be nothing to be computed, avoid corelation init and return
            if (refPoints.Length == 0)
                return;

            var c = EvraRen.Utilities.DomainTools.SettingsLocator.Instance.GetSettings<ComputationSettings>();

            _params = c.CorrelationParameters.CorrelationOptions2D;

            if (_log.IsDebugEnabled)
            {
                string fileName = CorrelationInputExporter.ExportPoints(_refPoints);
                _log.Debug("Exported correlation reference points to: " + fileName);
            }

            ReInitCorrelator(refFrameData);
        }

        public DoublePoint[][] ComputedImagePoints { get; private set; }
        public DoublePoint[] ComputedPoints { get; private set; }

        public virtual void Correlate(IList<CountedRef<CameraFrameData>> frames)
        {
            if (frames == null)
                throw new ArgumentNullException("frames");

            LegacyContract.Requires<ArgumentException>(frames.Count == 1);
            // Null only when there were no reference points, so the row keeps its default entries.
            if (_correlator == null)
                return;

            // The copy is disposed when the block ends, and frames[0] itself stays with the
            // caller.
            using (CountedRef<CameraFrameData> rt1 = frames[0].Copy())
            {
                ComputedImagePoints[0] = _correlator
                    .ComputePoints(
                        rt1.Value, _cancellationToken);
            }

            if (_log.IsDebugEnabled)
            {
                // Any point that converts to null is exported as the default PointD, so the list
                // keeps one entry per reference point.
                var en = ComputedImagePoints[0]
                    .Select(p => p.ToNullablePointD().GetValueOrDefault())
                    .ToList();

                string fileName = CorrelationInputExporter.ExportPoints(en);
                _log.DebugFormat("Correlated {0} points.",
                                 ComputedImagePoints[0].Count(p => p.IsValid));
                _log.Debug("Correlated points have been exported to: " + fileName);
            }
        }

        public void CancelAsync()
        {
            // Only signals the token that every ComputePoints call receives.
            _cancellationToken.RequestCancellation();
        }

        public void Dispose()
        {
            RemoveCorrelatorIfAny();
            RemoveFrameIfAny();
            if (_params != null)
                _params.Dispose();

            _cancellationToken.Dispose();
        }

        /// <summary>
        /// The previous correlator and frame copy are released first, and a copy of the new frame
        /// is held for as long as the correlator built on it exists. This needs _params, so it is
        /// only reached when there are reference points.
        /// </summary>
        protected void ReInitCorrelator(CountedRef<CameraFrameData> refFrameData)
        {
            RemoveCorrelatorIfAny();
            RemoveFrameIfAny();
            _refFrameData = refFrameData.Copy();
            // The same options object serves every rebuilt correlator and is disposed only in
            // Dispose.
            _correlator = new SequenceCorrelator2D(_refFrameData.Value.GetDicImage(), _refPoints, _params);
        }

        private void RemoveCorrelatorIfAny()
        {
            if (_correlator != null)
            {
                _correlator.Dispose();
                _correlator = null;
            }
        }

        private void RemoveFrameIfAny()
        {
            if (_refFrameData != null)
            {
                _refFrameData.Dispose();
                _refFrameData = null;
            }
        }
    }
}
