using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Utilities;
using OpenGLCanvasBase;

namespace EvraRen.UI.Panels
{
	public sealed partial class Graph3DPanel
	{
		/// <summary>
		/// Draws the section paths selected on the grid: each path is a chain of lines through its
		/// points, a point lying at the weighted sum of its grid points. A segment with an invalid
		/// grid point at either end is hidden; the path's name stands on its first segment.
		/// </summary>
		private void UpdatePaths(ISelectedPath[] selectedPaths, DeformedGridArea gridData)
		{
			int lineIndex = 0;
			if (selectedPaths != null)
			{
				foreach (ISelectedPath path in selectedPaths)
				{
					for (int i = 0; i + 1 < path.Points.Count; i++)
					{
						PointF3D? start = GetPathPoint(path.Points[i], gridData.GridPoints);
						PointF3D? end = GetPathPoint(path.Points[i + 1], gridData.GridPoints);
						var line = _sectionsOverlay.Lines.AddOrModify(lineIndex++);
						line.Name = i == 0 ? path.Name : string.Empty;
						line.Visible = start.HasValue && end.HasValue;
						line.StartNode.Position = start.GetValueOrDefault();
						line.EndNode.Position = end.GetValueOrDefault();
						line.StartNode.Visible = line.EndNode.Visible = false;
					}
				}
			}

			_sectionsOverlay.Lines.TrimExcess(lineIndex);
		}

		private static PointF3D? GetPathPoint(ISelectedPoint point, DoublePoint[] gridPoints)
		{
			int[] ids = point.AssociatedGridPoints;
			if (ids.Any(id => id < 0 || id >= gridPoints.Length || !gridPoints[id].IsValid))
				return null;

			double x = 0, y = 0, z = 0;
			for (int i = 0; i < ids.Length; i++)
			{
				float weight = point.AssociatedGridPointsWeights[i];
				x += gridPoints[ids[i]].X * weight;
				y += gridPoints[ids[i]].Y * weight;
				z += gridPoints[ids[i]].Z * weight;
			}
			return new PointF3D((float)x, (float)y, (float)z);
		}
	}
}
