/*
 * Measures specimen widths in one camera frame by correlation-based detection along given lines.
 * The constructor groups the reference width lines and builds one WidthDetector per group from
 * that group's valid lines, sharing one set of correlation options. TrackWidth runs each group's
 * detector along the matching input line and writes the detected widths back into the slots of
 * that group's reference lines. The detectors, the options and the cancellation token live until
 * Dispose.
 */
using System;
using System.Linq;
using DigitalImageCorrelation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Misc;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using SharedCvTypes;

namespace EvraRen.Domain.Computation.Trackers
{
    class WidthTracker : IDisposable
    {
        private readonly WidthDetector[] _detectors;
        private readonly DoubleLine[][] _referenceWidthLines;
        private readonly CancellationToken _cancellationToken = new CancellationToken();
        private readonly CorrelationOptions2D _options2D = new CorrelationOptions2D();

        public WidthTracker(DoubleLine[][] widthLines)
        {
            var sets = SettingsLocator.Instance.GetSettings<ComputationSettings>();
            _options2D.SetCorrelationOption(sets.WidthMeasurementParameters.WidthCorrelationParameters);
            _options2D.SetIncrementalOptions(sets.CorrelationParameters.IncrementalCorrelationParameters);
            _options2D.CorrelationLossGuard_ = sets.CorrelationParameters.CorrelationLossGuard;

            _referenceWidthLines = widthLines;
            // The array has one entry per group; an entry stays null when its group has no valid
            // line.
            _detectors = new WidthDetector[widthLines.Length];
            for (int i = 0; i < widthLines.Length; i++)
            {
                var line = widthLines[i];
                if (line.Any(a => a.IsValid))
                {
                    // Only valid lines reach the detector, so its results come in this compacted
                    // order.
                    var val = line.Where(l => l.IsValid).ToArray();
                    _detectors[i] = new WidthDetector(val.Select(a => a.StartPoint.ToPointD()).ToArray(),
                        val.Select(a => a.EndPoint.ToPointD()).ToArray(),
                        sets.WidthMeasurementParameters.WidthDetectionParameters,
                        _options2D);
                }
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < _detectors.Length; i++)
            {
                if (_detectors[i] != null)
                {
                    _detectors[i].Dispose();
                    _detectors[i] = null;
                }
            }

            // The options are disposed after the detectors that were built with them.
            _options2D.Dispose();
            _cancellationToken.Dispose();
        }

        /// <summary>
        /// lines[i] belongs to group i of the constructor's widthLines, so lines must not be longer
        /// than widthLines.
        /// </summary>
        public DoubleLine[][] TrackWidth(CountedRef<CameraFrameData> frame, DoubleLine[] lines)
        {
            if (lines == null) throw new ArgumentNullException("lines");
            var ret = new DoubleLine[lines.Length][];
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                if (line.IsValid && _detectors[i] != null)
                {
                    Width?[] widths;

                    // Detection runs on the copy made by frame.Copy(), and that copy is disposed
                    // once Detect returns.
                    using (var refFrame = frame.Copy())
                        widths = _detectors[i].Detect(refFrame.Value.GetDicImage(), line.StartPoint.ToPointD(), line.EndPoint.ToPointD(), _cancellationToken);

                    // The output has one slot per reference line. Slots for invalid reference
                    // lines and for undetected widths keep the default DoubleLine.
                    ret[i] = new DoubleLine[_referenceWidthLines[i].Length];
                    int valid = 0;
                    // The valid counter maps the compacted results back to reference positions.
                    // For references [valid, invalid, valid] and widths [w0, null], the output is
                    // [w0, default, default].
                    for (int j = 0; j < _referenceWidthLines[i].Length; j++)
                    {
                        if (_referenceWidthLines[i][j].IsValid)
                        {
                            if (widths[valid] != null)
                            {
                                var w = widths[valid].Value;
                                ret[i][j] = new DoubleLine(new DoublePoint(w.StartPoint), new DoublePoint(w.EndPoint));
                            }
                            valid++;
                        }
                    }
                }
            }
            // Groups that were skipped, because the input line is invalid or the group has no
            // detector, are left null.
            return ret;
        }

        internal void CancelAsync()
        {
            _cancellationToken.RequestCancellation();
        }
    }
}
