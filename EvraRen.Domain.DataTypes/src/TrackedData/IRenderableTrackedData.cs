/*
 * Hands out arrays of renderable items by primitive kind: points for point, rigid-plane and
 * calibration probes, lines for line-like probes and gauges, quads for strain gauges, polygons for
 * surfaces, and point groups.
 */
using EvraRen.Domain.DataTypes.Primitives;

namespace EvraRen.Domain.DataTypes.TrackedData
{
    public interface IRenderableTrackedData
    {
        IPoint[] GetRenderablePointProbes();
        IPoint[] GetRenderableRigidPlaneProbes();
        IPoint[] GetRenderableCalibrationProbes();
        ILine[] GetRenderableLineProbes();
        ILine[] GetRenderableChainProbes();
        ILine[] GetRenderablePolylineProbes();

        ILine[] GetRenderableForceGauges();
        IQuad[] GetRenderableStrainGauges();
        ILine[] GetRenderableNeckGauges();

        IPolygon[] GetRenderableSurfaces();

        IPointGroup[] GetRenderablePointGroups();

        ILine[] GetRenderableCrackProbes();
    }
}
