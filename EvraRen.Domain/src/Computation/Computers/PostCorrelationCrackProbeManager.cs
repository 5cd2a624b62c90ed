/*
 * Derives a crack probe's length and angle change from its tracked crack end and hands them to the
 * deformed probe. The constructor seeds a CrackAnalyzer with the reference axis and angle
 * measurement distance. Each Recompute feeds the analyzer the current crack end and builds a fresh
 * table. UpdateRealData then copies that table onto the probe, so Recompute must run first or
 * Values is set to null.
 */
using System;
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;

namespace EvraRen.Domain.Computation.Computers
{
    internal class PostCorrelationCrackProbeManager : IPostCorrelationPrimitiveManager, IDisposable
    {
        private readonly CrackAnalyzer _analyzer;
        private TableOfAverages _lastRecomputedValues;
        private readonly bool _preventShortening;

        public PostCorrelationCrackProbeManager(DeformedCrackProbe refProbeMm, ReferenceCrackProbe refProbeInfo)
        {
            _preventShortening = refProbeInfo.PreventShortening;
            _analyzer = new CrackAnalyzer(refProbeMm.Axis.StartPoint.ToPointF(), refProbeMm.Axis.EndPoint.ToPointF(), refProbeInfo.AngleMeasurementDistance);
        }

        public void Recompute(DeformedPrimitiveBase computedPrimitiveMm, MeasuredData measuredData)
        {
            var computedCrackProbe = (DeformedCrackProbe)computedPrimitiveMm;

            // Stays null when the crack end is invalid this frame, so the length entry is null
            // unless PreventShortening substitutes MaxLength.
            double? trackedLength = null;
            if (computedCrackProbe.CurrentCrackEnd.IsValid)
            {
                trackedLength = _analyzer.ActualizeCrackEnd(computedCrackProbe.CurrentCrackEnd.ToPointF());

            }

            _lastRecomputedValues = new TableOfAverages();
            _lastRecomputedValues.Add(GraphDataValueType.LengthEuclidean, _preventShortening ? _analyzer.MaxLength() : trackedLength);

            //ComputeAngles
            var angleRad = _analyzer.GetAngle();
            // Wraps the angle into [-π, π] by whole turns; for example 3.5π becomes 1.5π and then
            // -0.5π.
            while (angleRad > Math.PI)
            {
                angleRad -= 2 * Math.PI;
            }
            while (angleRad < -Math.PI)
            {
                angleRad += 2 * Math.PI;
            }
            _lastRecomputedValues.Add(GraphDataValueType.AngleChangeRadians, angleRad);
            _lastRecomputedValues.Add(GraphDataValueType.AngleChangeDegrees, angleRad * 180 / Math.PI);
        }

        public void UpdateReferenceInfo(ReferencePrimitiveBase referenceInfo)
        {

        }

        /// <summary>
        /// No image-space data is produced for crack probes.
        /// </summary>
        public void UpdateImageData(DeformedPrimitiveBase imageData, IMmToPxConverter vectorConverter)
        {

        }

        public void UpdateRealData(DeformedPrimitiveBase realData)
        {

            ((DeformedCrackProbe)realData).Values = _lastRecomputedValues;
        }

        public void Dispose()
        {
            _analyzer.Dispose();
        }
    }
}
