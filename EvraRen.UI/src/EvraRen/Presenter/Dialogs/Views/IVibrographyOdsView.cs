/*
 * Lets a presenter drive the operational deflection shape dialog: SetupDisplay supplies the value
 * type, frequency, grid points, rest amplitudes, sample rows, triangles, frame coordinates and
 * camera frame before the modal dialog is shown.
 */
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Presenter.Base;

using SharedCvTypes;



using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Presenter.Dialogs.Views
{
    /// <summary>
    /// Operational deflection shape view
    /// </summary>
    public interface IVibrographyOdsView : IModalDialog
    {
        void SetupDisplay(
            GraphDataValueType valueType,
            double frequencyHz,
            DoublePoint[] gridPoints,
            double?[] zeroFrequencyAmplitudes,
            double[][] values,
            Vec3I[] triangles,
            DoublePoint[] gridPointsOnFrame,
            CameraFrameData frame);
    }
}
