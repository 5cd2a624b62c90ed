/*
 * Finds marker positions in the most recent camera frame handed over through SetFrame. Detect
 * takes a local copy of that frame from the ThreadSafeFrameProvider and reads the marker detection
 * parameters from the computation settings on every call. It then runs the finder chosen by the
 * configured MarkerDetectorType and converts each found point to a DoublePoint. Only QR code
 * detection fills the suggested names, index-aligned with the points; every other type leaves them
 * empty.
 */
using System.Linq;
using JetBrains.Annotations;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Misc;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using PatternFinding;
using PatternFinding.Interop;

namespace EvraRen.Domain.Computation.Trackers
{
    public class MarkerDetector : IMarkerDetector, System.IDisposable
    {
        readonly ThreadSafeFrameProvider _frameProvider = new ThreadSafeFrameProvider();

        public void Dispose()
        {
            _frameProvider.Dispose();
        }

        [CanBeNull]
        public DoublePoint[] Detect(out string[] suggestedNames, IPxToMmPointConverter converter)
        {
            // The local copy is released when the using block ends, on every return path including
            // exceptions.
            using (var localFrame = _frameProvider.GetLocalFrameCopy())
            {
                // Assigned first because the out parameter must be set before the early return.
                suggestedNames = new string[0];

                if (localFrame == null)
                {
                    // With no frame available the result is an empty array, not null.
                    return new DoublePoint[0];
                }

                var mdp = SettingsLocator.Instance.GetSettings<ComputationSettings>().MarkerDetectionParameters;

                var mtx = localFrame.Value.AsMatrix();

                DoublePoint[] detectedPoints;

                switch (mdp.Type)
                {
                    case MarkerDetectorType.CircleMarker:
                        using (var circlesFinder = new CircleMarkerFinder())
                        {
                            detectedPoints = circlesFinder.Find(mtx)
                                .Select(p => new DoublePoint(p)).ToArray();
                        }
                        break;
                    case MarkerDetectorType.QrCode:
                        var qrCodes = new QrReader().Read(mtx);
                        detectedPoints = qrCodes.Select(code => code.Location).Select(p => new DoublePoint(p)).ToArray();
                        // Custom codes are named from their integer data, e.g. IntData 7 gives
                        // "QR_7"; other codes use their string data.
                        suggestedNames = qrCodes.Select(code => code.IsCustom ? "QR_" + code.IntData : code.StringData).ToArray();
                        break;
                    case MarkerDetectorType.Cross:
                        detectedPoints = new CrossFinder().Find(mtx).Select(p => new DoublePoint(p)).ToArray();
                        break;
                    case MarkerDetectorType.Dot:
                        detectedPoints = new DotsFinder().Find(mtx).Select(p => new DoublePoint(p)).ToArray();
                        break;
                    case MarkerDetectorType.Line:
                        if (converter != null)
                        {
                            // Converts the millimetre limits into pixels for this frame's size;
                            // the casts truncate, so 12.9 px becomes 12.
                            var pxLength = converter.ConvertMmToPx(mdp.LineOptions.MinLineLengthMm, mdp.LineOptions.MaxLineLengthMm,
                                localFrame.Value.Width, localFrame.Value.Height);
                            mdp.LineOptions.MinLineLength = (int)pxLength.Item1;
                            mdp.LineOptions.MaxLineLength = (int)pxLength.Item2;
                        }
                        else
                        {
                            // Without a converter the length range is opened to 1 through
                            // int.MaxValue pixels, so length does not filter lines.
                            mdp.LineOptions.MinLineLength = 1;
                            mdp.LineOptions.MaxLineLength = int.MaxValue;
                        }
                        var lineStarts = new LineDetector().Detect(mtx, mdp.LineOptions.GetBaseOptions());
                        // The line detector can return null, which is mapped to an empty result.
                        detectedPoints = lineStarts == null ? new DoublePoint[0] : lineStarts.Select(p => new DoublePoint(p)).ToArray();
                        break;
                    case MarkerDetectorType.Edge:
                        detectedPoints = new SimpleEdgeDetector().Detect(mtx, mdp.EdgeOptions.GetBaseOptions()).Select(p => new DoublePoint(p)).ToArray();
                        break;
                    case MarkerDetectorType.MarkedLine:
                        detectedPoints = new MarkedLineFinder().Find(mtx).Select(p => new DoublePoint(p)).ToArray();
                        break;

                    default:
                        // Any type not handled above throws instead of returning an empty result.
                        throw new System.InvalidOperationException("Trackers - MarkerDetectorType");
                }

                return detectedPoints;
            }
        }

        public void SetFrame(CountedRef<CameraFrameData> frame)
        {
            _frameProvider.SetFrame(frame);
        }
    }
}
