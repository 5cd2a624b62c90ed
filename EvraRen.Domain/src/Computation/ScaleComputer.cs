using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using System;
using System.Drawing;
using System.Linq;

namespace EvraRen.Domain.Computation
{
    /// <summary>
    /// Chooses the smallest colour-scale range for result data; percentual types always come back
    /// in percent, other types in millimetres.
    /// </summary>
    public static class ScaleComputer
    {

        /// <summary>
        /// Compute DIC scale for the given type and camera.
        /// </summary>
        /// <param name="pcs">Pixel to mm transformer.</param>
        /// <param name="frameSize">Size of the frame we have in pixels.</param>
        /// <param name="selectedDataType">Type of data we will be invoking.</param>
        /// <returns>
        /// In percent for percentual data, otherwise [mm].
        /// </returns>
        public static RangeF GetAreaMinScaleLengthMono (IPxToMmPointConverter pcs, Size frameSize, GraphDataValueType selectedDataType)
        {
            // Unknown data type yields an empty range rather than an exception.
            if (selectedDataType == GraphDataValueType.Undefined)
            {
                return new RangeF();
            }

            var scaleParameters = SettingsLocator.Instance.GetSettings<PresentationSettings>().ColorScaleParameters;
            // Percentual data needs no pixel conversion, so this check comes before the frame-size
            // check and works even with an empty frame.
            if (selectedDataType.IsPercentual())
            {
                return scaleParameters.MinResolutionPercent;
            }

            // An empty frame gives nothing to map the pixel range against, so an empty range is
            // returned.
            if (frameSize.IsEmpty)
            {
                return new RangeF();
            }

            ////not percent, mapping from pixel minimum size to spatial size
            return MapPxMinMaxToMm (pcs, frameSize, scaleParameters.MinResolutionPx.Min,
                scaleParameters.MinResolutionPx.Max);
        }

        /// <summary>
        /// Compute DIC scale for the given type.
        /// </summary>
        /// <param name="selectedDataType">Type of data we will be invoking.</param>
        /// <returns>
        /// In percent for percentual data, otherwise [mm].
        /// </returns>
        public static RangeF GetAreaMinScaleLengthStereo(GraphDataValueType selectedDataType)
        {
            // Stereo data is already in spatial units, so no converter or frame size is needed and
            // the 3D millimetre setting is used directly.
            if (selectedDataType == GraphDataValueType.Undefined)
            {
                return new RangeF();
            }

            var scaleParameters = SettingsLocator.Instance.GetSettings<PresentationSettings>().ColorScaleParameters;
            if (selectedDataType.IsPercentual())
            {
                return scaleParameters.MinResolutionPercent;
            }

            return scaleParameters.MinResolutionMmIn3D;
        }

        /// <summary>
        /// Take the pixel range and map it to mm.
        /// </summary>
        /// <param name="pcs">Pixel to mm transformer.</param>
        /// <param name="frameSize">Size of the frame in pixels.</param>
        /// <param name="scaleMinPx">Minimum of the scale in [px]</param>
        /// <param name="scaleMaxPx">Maximum of the scale in [px]</param>
        private static RangeF MapPxMinMaxToMm (IPxToMmPointConverter pcs, Size frameSize, float scaleMinPx, float scaleMaxPx)
        {
            // The frame size is passed so the converter can map pixel lengths relative to this
            // frame; the double results are narrowed to float for RangeF.
            var mmConverted = pcs.ConvertPxToMm (scaleMinPx, scaleMaxPx, frameSize.Width, frameSize.Height);

            return new RangeF ((float) mmConverted.Item1, (float) mmConverted.Item2);
        }
    }
}
