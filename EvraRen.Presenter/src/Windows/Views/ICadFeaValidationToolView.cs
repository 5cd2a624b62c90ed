/*
 * Declares a modal tool contract where the presenter sets initial translation, rotation and flip,
 * a color scheme, a computed polygon with its camera frame and texture coordinates, and an
 * imported polygon, then pushes per-element values through UpdateValues.
 */
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Presenter.Base;
using System;
using System.Drawing;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// Interface for the CadFeaValidation tool.
    /// </summary>
    public interface ICadFeaValidationToolView : IModalDialog, IDisposable
    {
        void InitTransformationParams(DoublePoint translation, DoublePoint rotation, bool flipped);

        void SetColorScheme(uint[] colorScale);

        void SetComputedPolygon(FeaModelData data, CameraFrameData frame, PointF[] texCoords);

        void SetImportedPolygon(FeaModelData data);

        void UpdateValues(bool[] validityFlags, uint[] indices, double[] values, string description, bool hideImportedValues);
    }
}
