using System;
using EvraRen.Domain.DataTypes.Primitives;

namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
    /// <summary>
    /// Provides functions to modify <see cref="ReferenceStrainGauge"/> primitives.
    /// </summary>
    public class StrainGaugeModifier : ReferenceDataModifierBase
    {
        private readonly IPxToMmPointConverter _pointConverter;

        internal StrainGaugeModifier(IReferenceTrackedData referenceData, IPxToMmPointConverter pointConverter)
            : base(referenceData)
        {
            _pointConverter = pointConverter;
        }

        /// <summary>
        /// Changes the center of the <see cref="ReferenceStrainGauge"/> witht the specified index.
        /// Raises <see cref="IReferenceTrackedData.DataChanged"/> with <see cref="DataChangeReason.Moved"/> as parameter.
        /// </summary>
        public void Change(int strainGaugeIndex, Geometry.DoublePoint location0)
        {
            var sg = GetPrimitive<ReferenceStrainGauge>(PrimitiveType.StrainGauge, strainGaugeIndex);
            // The quad's point 0 is moved to location0 by shifting the center by the same offset.
            sg.Center += location0 - sg.Quad.Point0;
            Refresh(strainGaugeIndex);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Moved, PrimitiveType.StrainGauge, strainGaugeIndex, -1, null));
        }

        /// <summary>
        /// Rotates the <see cref="ReferenceStrainGauge"/> with the specified index about a certain angle.
        /// Raises <see cref="IReferenceTrackedData.DataChanged"/> with <see cref="DataChangeReason.StrainGaugeParameterChanged"/> as parameter.
        /// </summary>
        public void Rotate(int strainGaugeIndex, double angle)
        {
            // The angle is subtracted, so a positive angle turns the rotation the opposite way to
            // the stored sign.
            GetPrimitive<ReferenceStrainGauge>(PrimitiveType.StrainGauge, strainGaugeIndex).Rotation -= angle;
            Refresh(strainGaugeIndex);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.StrainGaugeParameterChanged, PrimitiveType.StrainGauge, strainGaugeIndex, -1, null));
        }

        /// <summary>
        /// Sets the <see cref="ReferenceStrainGauge.Width"/> for the <see cref="ReferenceStrainGauge"/> with the specified index.
        /// Takes <see cref="ReferenceStrainGauge.KeepAspectRatio"/> into account.
        /// Raises <see cref="IReferenceTrackedData.DataChanged"/> with <see cref="DataChangeReason.StrainGaugeParameterChanged"/> as parameter.
        /// </summary>
        public void SetWidth(int strainGaugeIndex, double width)
        {
            if (width <= 0)
                return;
            var sg = GetPrimitive<ReferenceStrainGauge>(PrimitiveType.StrainGauge, strainGaugeIndex);
            // Scaling by the ratio keeps the aspect, e.g. width 10 to 20 doubles the height; this
            // must run before Width is assigned.
            if (sg.KeepAspectRatio)
                sg.Height *= width / sg.Width;
            sg.Width = width;
            Refresh(strainGaugeIndex);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.StrainGaugeParameterChanged, PrimitiveType.StrainGauge, strainGaugeIndex, -1, null));
        }

        /// <summary>
        /// Sets the <see cref="ReferenceStrainGauge.Height"/> for the <see cref="ReferenceStrainGauge"/> with the specified index.
        /// Takes <see cref="ReferenceStrainGauge.KeepAspectRatio"/> into account.
        /// Raises <see cref="IReferenceTrackedData.DataChanged"/> with <see cref="DataChangeReason.StrainGaugeParameterChanged"/> as parameter.
        /// </summary>
        public void SetHeight(int strainGaugeIndex, double height)
        {
            if (height <= 0)
                return;
            var sg = GetPrimitive<ReferenceStrainGauge>(PrimitiveType.StrainGauge, strainGaugeIndex);
            // The ratio uses the old height, so it must run before Height is assigned.
            if (sg.KeepAspectRatio)
                sg.Width *= height / sg.Height;
            sg.Height = height;
            Refresh(strainGaugeIndex);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.StrainGaugeParameterChanged, PrimitiveType.StrainGauge, strainGaugeIndex, -1, null));
        }

        /// <summary>
        /// Refreshes the quad points from the custom width, height and rotation parameter if the primitive is a <see cref="ReferenceStrainGauge"/>. Should be used after loading.
        /// </summary>
        public void Refresh(int strainGaugeIndex)
        {
            if (_pointConverter == null)
                throw new InvalidOperationException("Point converter was not assigned!");

            var sg = GetPrimitive<ReferenceStrainGauge>(PrimitiveType.StrainGauge, strainGaugeIndex);
            // Non-positive sizes leave the quad unchanged.
            if (sg.Width <= 0 || sg.Height <= 0)
                return;

            var wh = sg.Width * 0.5;
            var hh = sg.Height * 0.5;
            // Width, height and rotation are applied in mm around the center and converted back to
            // pixels, so the shape stays true when the pixel scale differs by axis.
            var center = _pointConverter.ConvertPxToMm(sg.Center);
            var newPoints = new Geometry.DoublePoint[4];
            // Corner order is top-left, top-right, bottom-left, bottom-right relative to the
            // unrotated gauge, which is the order Move receives.
            newPoints[0] = center + new Geometry.DoublePoint(-wh, -hh).Rotate(sg.Rotation);
            newPoints[1] = center + new Geometry.DoublePoint(wh, -hh).Rotate(sg.Rotation);
            newPoints[2] = center + new Geometry.DoublePoint(-wh, hh).Rotate(sg.Rotation);
            newPoints[3] = center + new Geometry.DoublePoint(wh, hh).Rotate(sg.Rotation);
            newPoints[0] = _pointConverter.ConvertMmToPx(newPoints[0]);
            newPoints[1] = _pointConverter.ConvertMmToPx(newPoints[1]);
            newPoints[2] = _pointConverter.ConvertMmToPx(newPoints[2]);
            newPoints[3] = _pointConverter.ConvertMmToPx(newPoints[3]);
            sg.Move(newPoints[0], newPoints[1], newPoints[2], newPoints[3]);
        }
    }
}
