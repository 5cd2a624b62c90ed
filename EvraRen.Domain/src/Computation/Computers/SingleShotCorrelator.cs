/*
 * Holds the latest left and right camera frames and correlates source points from the left image
 * into the right one, using correlation options read from settings and an optional stereo
 * calibration. Each Correlate call takes one local frame reference from each provider and uses
 * that pair for the whole run. Results return both the mapped points and updated transform
 * estimates that feed the next call. When a frame is missing or the settings failed validation,
 * the inputs come back unchanged.
 */
using System;
using System.Linq;
using CameraCalibration_NET;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.CorrelationBase;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Misc;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using DigitalImageCorrelation;
using SharedCvTypes;

namespace EvraRen.Domain.Computation.Computers
{
    internal class SingleShotCorrelator : IDisposable
    {
        private readonly ThreadSafeFrameProvider _leftFrameProvider = new ThreadSafeFrameProvider();
        /// <summary>
        /// Correlation options, filled by UpdateParameters and disposed together with the frame
        /// providers.
        /// </summary>
        private readonly CorrelationOptions2D _pars = new CorrelationOptions2D();
        private readonly ThreadSafeFrameProvider _rightFrameProvider = new ThreadSafeFrameProvider();

        /// <summary>
        /// Null until a calibration is set; DoCorrelation then switches to the calibrated
        /// correlator constructor.
        /// </summary>
        private StereoCalibrationInfo _stereoCameraCalibration;

        public SingleShotCorrelator()
        {
            // Loading options here means the first Correlate already has options and any
            // validation text.
            UpdateParameters();
        }

        public string ProblemsWithParameters { get; private set; }
        /// <summary>
        /// Correlation stays skipped for as long as the validator reports any problem text for the
        /// current settings.
        /// </summary>
        public bool IsCorrelationSuspended => !string.IsNullOrEmpty(ProblemsWithParameters);

        public void Dispose()
        {
            _leftFrameProvider.Dispose();
            _rightFrameProvider.Dispose();
            _pars.Dispose();
        }

        public void UpdateParameters()
        {
            ComputationSettings settings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
            // The options below are applied even when validation reports problems; those only
            // suspend Correlate through IsCorrelationSuspended.
            ProblemsWithParameters =
                SettingsValidator.ValidateCorrelationOptions(
                    settings.CorrelationParameters.LeftToRightCameraCorrelationParameters);
            _pars.SetCorrelationOption(settings.CorrelationParameters.LeftToRightCameraCorrelationParameters);
            _pars.SetIncrementalOptions(settings.CorrelationParameters.IncrementalCorrelationParameters);
            _pars.CorrelationLossGuard_ = settings.CorrelationParameters.CorrelationLossGuard;
        }

        public void SetLeftFrame(CountedRef<CameraFrameData> frame)
        {
            _leftFrameProvider.SetFrame(frame);
            // The opposite provider receives the new frame for its resolution-mismatch check.
            _rightFrameProvider.ClearFrameOnResolutionMismatch(frame);
        }

        public void SetRightFrame(CountedRef<CameraFrameData> frame)
        {
            _rightFrameProvider.SetFrame(frame);
            _leftFrameProvider.ClearFrameOnResolutionMismatch(frame);
        }

        public void SetStereoCameraCalibration(StereoCalibrationInfo calibration)
        {
            _stereoCameraCalibration = calibration;
        }

        public DoublePoint Correlate(DoublePoint sourcePt, PerspectiveTransformMatrix? estimate,
            out PerspectiveTransformMatrix? newEstimate)
        {
            PerspectiveTransformMatrix?[] newEstimates;
            // The single-point overload wraps the array version; Single() holds because the
            // outputs match the one-element inputs.
            DoublePoint[] points = Correlate(new[] {sourcePt}, new[] {estimate}, out newEstimates);
            newEstimate = newEstimates.Single();
            return points.Single();
        }

        public DoublePoint[] Correlate(DoublePoint[] sourcePts, PerspectiveTransformMatrix?[] estimates,
            out PerspectiveTransformMatrix?[] newEstimates)
        {
            if (sourcePts == null)
                throw new ArgumentNullException(nameof(sourcePts));
            if (estimates == null)
                throw new ArgumentNullException(nameof(estimates));
            if (sourcePts.Length != estimates.Length)
                throw new ArgumentException("Lengths of sourcePts and estimates must match!");

            using (CountedRef<CameraFrameData> leftFrame = _leftFrameProvider.GetLocalFrameCopy())
            using (CountedRef<CameraFrameData> rightFrame = _rightFrameProvider.GetLocalFrameCopy())
            {
                // With a frame missing on either side, or correlation suspended, the source points
                // and a new array of the same estimates are returned, so callers keep their
                // previous state.
                if (leftFrame == null || rightFrame == null || IsCorrelationSuspended)
                {
                    newEstimates = estimates.ToArray();
                    return sourcePts;
                }

                Transformation[] estimatesTr = estimates
                    .Select(item => item.ToDicTransformation(true))
                    .ToArray();
                Transformation[] correlatedTransforms = DoCorrelation(sourcePts, estimatesTr, leftFrame.Value.GetDicImage(),
                    rightFrame.Value.GetDicImage());

                return ProcessResults(correlatedTransforms, sourcePts, estimates, out newEstimates);
            }
        }

        private Transformation[] DoCorrelation(DoublePoint[] points, Transformation[] estimates,
            DicImage leftImage, DicImage rightImage)
        {
            if (points == null)
                throw new ArgumentNullException(nameof(points));
            if (estimates == null)
                throw new ArgumentNullException(nameof(estimates));
            if (points.Length != estimates.Length)
                throw new ArgumentException("Lengths of points and estimates must match!");

            // A new correlator is built for each call, with the calibration when one was set, and
            // is disposed once Compute returns.
            using (SequenceCorrelator2D corr = _stereoCameraCalibration == null
                ? new SequenceCorrelator2D(leftImage, points.ToArrayOfPointD(), _pars)
                : new SequenceCorrelator2D(leftImage, points.ToArrayOfPointD(), _pars, _stereoCameraCalibration))
            {
                return corr.Compute(rightImage, estimates, null);
            }
        }

        private DoublePoint[] ProcessResults(Transformation[] correlatedTransforms, DoublePoint[] inputPts,
            PerspectiveTransformMatrix?[] estimates, out PerspectiveTransformMatrix?[] newEstimates)
        {
            if (correlatedTransforms == null)
                throw new ArgumentNullException(nameof(correlatedTransforms));
            if (inputPts == null)
                throw new ArgumentNullException(nameof(inputPts));
            if (estimates == null)
                throw new ArgumentNullException(nameof(estimates));
            if (correlatedTransforms.Length != inputPts.Length)
                throw new ArgumentException("Lengths of correlatedTransforms and inputPts must match!");
            if (correlatedTransforms.Length != estimates.Length)
                throw new ArgumentException("Lengths of correlatedTransforms and estimates must match!");

            int ptsCount = correlatedTransforms.Length;
            DoublePoint[] outputPts = new DoublePoint[ptsCount];
            newEstimates = new PerspectiveTransformMatrix?[ptsCount];
            for (int i = 0; i < ptsCount; i++)
            {
                Transformation transf = correlatedTransforms[i];
                DoublePoint inputPt = inputPts[i];
                PerspectiveTransformMatrix? estimate = estimates[i];
                // A correlated transform maps the input point and becomes the next estimate.
                // Without one, an existing estimate still maps the point but is returned
                // invalidated; with neither, the input point is returned and the estimate stays
                // null.
                if (transf != null)
                {
                    outputPts[i] = new DoublePoint(transf.MapPoint(inputPts[i].ToPointD()));
                    newEstimates[i] = new PerspectiveTransformMatrix(transf);
                }
                else
                {
                    if (estimate != null)
                    {
                        outputPts[i] = estimate.Value.MapPoint(inputPt);
                        newEstimates[i] = estimate.Value.Invalidate();
                    }
                    else
                    {
                        outputPts[i] = inputPt;
                    }
                }
            }

            return outputPts;
        }
    }
}
