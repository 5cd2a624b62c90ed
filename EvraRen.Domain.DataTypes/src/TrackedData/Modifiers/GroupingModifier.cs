/*
 * Turns loose point probes into grouped primitives: detected markers become line or point probes,
 * two point probes become one line probe, and three or more become a point group or a polygonal
 * area. Each method brackets its changes with SetComplexOperationInProgress(true/false). Point
 * probes are removed by type index while the code walks a snapshot array taken from AllPrimitives,
 * so it relies on both using the same order. Polygon edits for areas go through the shared
 * PolygonalAreaModifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
	public class GroupingModifier : ReferenceDataModifierBase
	{
		private readonly IMarkerDetector _markerDetector;
		private readonly IPxToMmPointConverter _pointConverter;
		private readonly PolygonalAreaModifier _polygonalAreaModifier;

		internal GroupingModifier(IReferenceTrackedData referenceData, IMarkerDetector markerDetector,
			IPxToMmPointConverter pointConverter, PolygonalAreaModifier polygonalAreaModifier)
			: base(referenceData)
		{
			_markerDetector = markerDetector;
			_pointConverter = pointConverter;
			_polygonalAreaModifier = polygonalAreaModifier;
		}
		/// <summary>
		/// Returns how many detected markers became probes: two for each line probe plus one for
		/// each point probe. For example, 5 markers with 2 pairs give 2*2 + 1 = 5.
		/// </summary>
		public int DetectMarkers()
		{
			if (_markerDetector == null)
				throw new InvalidOperationException("Marker detector was not assigned!");

			ReferenceData.SetComplexOperationInProgress(true);
			var detSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>().MarkerDetectionParameters;
			string[] markerIds;
			DoublePoint[] detectedMarkers = _markerDetector.Detect(out markerIds, _pointConverter);
			var detPoints = detectedMarkers.ToList();
			var detIds = markerIds.ToList();
			int result = 0;

			if (detSettings.AutoPair != AutoPairingType.Off)
			{
				var rnd = new Random();
				// Pairing always starts from the first remaining point and stops once fewer than
				// two remain. With an odd count, one point is left over and becomes a point probe
				// below.
				while (detPoints.Count >= 2)
				{
					var firstPt = detPoints[0];
					DoublePoint secondPt = new DoublePoint();
					if (detSettings.AutoPair != AutoPairingType.Random)
					{
						// Sorting by distance from firstPt normally puts firstPt itself at index
						// 0, which is why Shortest takes index 1.
						DoublePoint[] orderedPts = detPoints.OrderBy(item => item.DistanceTo(firstPt)).ToArray();

						switch (detSettings.AutoPair)
						{
							case AutoPairingType.Shortest:
								secondPt = orderedPts[1];
								break;
							case AutoPairingType.Optimal:
								// Optimal takes the middle of the distance order: with 5 remaining
								// points it takes index 2.
								secondPt = orderedPts[orderedPts.Length / 2];
								break;
							case AutoPairingType.Longest:
								secondPt = orderedPts[orderedPts.Length - 1];
								break;
						}
					}
					else //we have random
						secondPt = detPoints[rnd.Next(1, detPoints.Count)];
					
					// If the line probe is rejected, pairing stops and all unpaired points fall
					// through to the point-probe loop.
					if (!ReferenceData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.LineProbe, firstPt, secondPt)))
						break;

					int firstIndex = detPoints.IndexOf(firstPt);
					int secondIndex = detPoints.IndexOf(secondPt);
					// A name is applied only when both points have an id. Each id is then removed
					// from detIds along with its point from detPoints, which keeps the two lists
					// aligned by index.
					if (firstIndex < detIds.Count && secondIndex < detIds.Count)
					{
						string firstId = detIds[firstIndex];
						string secondId = detIds[secondIndex];
						ReferenceData.RenamePrimitive(PrimitiveType.LineProbe, -1, firstId + "-" + secondId);
						detIds.Remove(firstId);
						detIds.Remove(secondId);
					}
					
					++result;
					detPoints.Remove(firstPt);
					detPoints.Remove(secondPt);
				}
			}

			for (var i = 0; i < detPoints.Count; ++i)
			{
				if (!ReferenceData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, detPoints[i]))) {
					ReferenceData.SetComplexOperationInProgress(false);
					// On a rejected point probe, returns the number of probes already created (i
					// points plus both ends of each pair).
					return i + result*2;
				}

				if (i < detIds.Count){
					ReferenceData.RenamePrimitive(PrimitiveType.PointProbe,-1, detIds[i]);
				}
			}
			ReferenceData.SetComplexOperationInProgress(false);
			return detPoints.Count + result*2;
		}

		/// <summary>
		/// idStart and idEnd index the point probes only. Nothing is returned, and nothing changes
		/// when they are equal or out of range.
		/// </summary>
		public void PairProbes(int idStart, int idEnd)
		{
			ReferencePointProbe[] points =
				ReferenceData.AllPrimitives.OfType<ReferencePointProbe>().ToArray();

			if (idStart == idEnd || idStart >= points.Length || idEnd >= points.Length)
				return;

			// Single() throws unless each probe has exactly one estimate; this happens before any
			// change is made.
			var firstEstimate = points[idStart].Estimates.Single();
			var secondEstimate = points[idEnd].Estimates.Single();
			ReferenceData.SetComplexOperationInProgress(true);
			var first = points[idStart];
			var second = points[idEnd];
			int removeFirst = idStart > idEnd ? idStart : idEnd;
			int removeSecond = idStart > idEnd ? idEnd : idStart;

			// Removing the higher index first keeps the lower index pointing at the same probe.
			ReferenceData.RemovePrimitive(PrimitiveType.PointProbe, removeFirst);
			ReferenceData.RemovePrimitive(PrimitiveType.PointProbe, removeSecond);

			var p = (ReferenceLineProbe)ReferencePrimitiveBase.Create(PrimitiveType.LineProbe, first.Position, second.Position);
			p.SetEstimate(0, firstEstimate);
			p.SetEstimate(1, secondEstimate);
			ReferenceData.AddPrimitive(p);
			ReferenceData.SetComplexOperationInProgress(false);
			Array.IndexOf(ReferenceData.AllPrimitives.OfType<ReferenceLineProbe>().ToArray(), p);
		}
		/// <summary>
		/// Returns false without changes when there are fewer than three point probes; otherwise it
		/// replaces all of them with one point group.
		/// </summary>
		public bool GroupProbesToPointGroup()
		{
			var points = ReferenceData.AllPrimitives.OfType<ReferencePointProbe>().ToArray();
			if(points.Length < 3)
				return false;

			ReferenceData.SetComplexOperationInProgress(true);
			var vert = new List<DoublePoint>(points.Length);
			foreach(ReferencePointProbe p in points)
			{
				// Each removal shifts the remaining probes down, so removing index 0 once per
				// snapshot entry removes them all.
				ReferenceData.RemovePrimitive(PrimitiveType.PointProbe, 0);
				vert.Add(p.Position);
			}

			var pg = (ReferencePointGroup) ReferencePrimitiveBase.Create(PrimitiveType.PointGroup, new DoublePoint(), new DoublePoint());
			pg.SetAllPoints(vert);
			// The point group's vertices keep the snapshot order, so vertex i takes the first
			// estimate of probe i; probes without an estimate leave that vertex unset.
			for (int i = 0; i < vert.Count; ++i)
				if (points[i].Estimates.Count > 0)
					pg.SetEstimate(i, points[i].Estimates[0]);

			ReferenceData.AddPrimitive(pg);
			ReferenceData.SetComplexOperationInProgress(false);
			return true;
		}

		/// <summary>
		/// Removes all point probes and merges them into the area of areaType, either by creating a
		/// new user-defined area or by growing an existing one that already has user-defined grid
		/// points. In both cases the area becomes a bounding rectangle.
		/// </summary>
		public bool GroupProbesToArea(PrimitiveType areaType)
		{
			ReferencePointProbe[] points = ReferenceData.AllPrimitives.OfType<ReferencePointProbe>().ToArray();
			var areaPrimitive = ReferenceData.FindPrimitiveByTypeIndex(areaType, -1) as ReferencePolygonalArea;

			// Fewer than three probes, including none, are allowed only when merging into an
			// existing user-defined area.
			if (points.Length < 3)
			{
				if (areaPrimitive == null || !areaPrimitive.UserDefinedGridPoints)
					return false;
			}
			
			var newArea = areaPrimitive == null || !areaPrimitive.UserDefinedGridPoints
				? (ReferencePolygonalArea) ReferencePrimitiveBase.Create(areaType, new DoublePoint(), new DoublePoint())
				: null;
			// Estimates are needed when merging into an existing area or creating a grid area.
			// Single() throws if any probe lacks exactly one estimate, before anything is removed.
			var probeEstimates = newArea == null || newArea is ReferenceGridArea
				? points.Select(item => item.Estimates.Single()).ToArray()
				: null;

			ReferenceData.SetComplexOperationInProgress(true);

			// These start at sentinels so the first position replaces them. Probes at (1,5), (4,2)
			// and (3,8) give the corners (1,2), (4,2), (4,8), (1,8).
			var minX = double.MaxValue;
			var maxX = double.MinValue;
			var minY = double.MaxValue;
			var maxY = double.MinValue;

			foreach (var p in points)
			{
				ReferenceData.RemovePrimitive(PrimitiveType.PointProbe, 0);
				
				minX = Math.Min(minX, p.Position.X);
				maxX = Math.Max(maxX, p.Position.X);
				minY = Math.Min(minY, p.Position.Y);
				maxY = Math.Max(maxY, p.Position.Y);
			}

			// An existing area without user-defined grid points is discarded and replaced by
			// newArea, which was created for that case.
			if(areaPrimitive != null && !areaPrimitive.UserDefinedGridPoints)
			{
				ReferenceData.RemovePrimitive(areaType, -1);
				areaPrimitive = null;
			}


			if (areaPrimitive == null)
			{
				areaPrimitive = newArea;
				areaPrimitive.UserDefinedGridPoints = true;
				var grid = areaPrimitive as ReferenceGridArea;

				if (grid != null)
					grid.GridPointEstimates = probeEstimates;
				
				ReferenceData.AddPrimitive(areaPrimitive);
				_polygonalAreaModifier.AddPolygonComponent(areaType, false, new[]
				{
					new DoublePoint(minX, minY),
					new DoublePoint(maxX, minY),
					new DoublePoint(maxX, maxY),
					new DoublePoint(minX, maxY)
				});

				_polygonalAreaModifier.RefreshGrid(areaPrimitive, points.Select(p => p.Position).ToArray(), false);
			}
			else
			{
				// The existing area has no polygon, so its grid points extend the box and a fresh
				// rectangle is added as its first polygon.
				if (areaPrimitive.IncludedPolygons.Count == 0)
				{
					foreach(DoublePoint p in areaPrimitive.GridPoints){
						minX = Math.Min(minX, p.X);
						maxX = Math.Max(maxX, p.X);
						minY = Math.Min(minY, p.Y);
						maxY = Math.Max(maxY, p.Y);
					}

					_polygonalAreaModifier.AddPolygonComponent(areaType, false, new [] {
						new DoublePoint(minX, minY),
						new DoublePoint(maxX, minY),
						new DoublePoint(maxX, maxY),
						new DoublePoint(minX, maxY)
					});
				}
				else
				{
					// Otherwise the first polygon's vertices extend the box. That polygon is then
					// reshaped in place into the rectangle, moving only corners that differ by
					// more than double.Epsilon.
					PolygonComponent prim = areaPrimitive.IncludedPolygons.First();
					foreach(DoublePoint v in prim.Vertices){
						minX = Math.Min(minX, v.X);
						maxX = Math.Max(maxX, v.X);
						minY = Math.Min(minY, v.Y);
						maxY = Math.Max(maxY, v.Y);
					}

					var loc = prim.Vertices[0];
					if (Math.Abs(loc.X - minX) > double.Epsilon || Math.Abs(loc.Y - minY) > double.Epsilon)
						_polygonalAreaModifier.MoveVertex(areaType, 0, 0, new DoublePoint(minX, minY));

					var loc2 = prim.Vertices[1];
					if (Math.Abs(loc2.X - maxX) > double.Epsilon || Math.Abs(loc2.Y - minY) > double.Epsilon)
						_polygonalAreaModifier.MoveVertex(areaType, 0, 1, new DoublePoint(maxX, minY));

					var loc3 = prim.Vertices[2];
					if (Math.Abs(loc3.X - maxX) > double.Epsilon || Math.Abs(loc3.Y - maxY) > double.Epsilon)
						_polygonalAreaModifier.MoveVertex(areaType, 0, 2, new DoublePoint(maxX, maxY));

					if (prim.Vertices.Count < 4)
						_polygonalAreaModifier.AddVertex(areaType, 0, new DoublePoint(minX, maxY));
					else
					{
						var loc4 = prim.Vertices[3];
						if (Math.Abs(loc4.X - minX) > double.Epsilon || Math.Abs(loc4.Y - maxY) > double.Epsilon)
							_polygonalAreaModifier.MoveVertex(areaType, 0, 3, new DoublePoint(minX, maxY));
					}
					
					while (prim.Vertices.Count > 4)
						_polygonalAreaModifier.RemoveVertex(areaType, 0, 0);
				}

				// New probe estimates are appended after the existing ones, matching the order of
				// positions passed to RefreshGrid: existing grid points first, then probe
				// positions.
				var newPoints = probeEstimates;
				var newPointPos = points.Select(p => p.Position).ToArray();
				var grid = areaPrimitive as ReferenceGridArea;
				if (grid != null)
					grid.GridPointEstimates = grid.GridPointEstimates.Concat(newPoints).ToArray();
				_polygonalAreaModifier.RefreshGrid(areaPrimitive, areaPrimitive.GridPoints.Concat(newPointPos).ToArray(), false);
			}

			ReferenceData.SetComplexOperationInProgress(false);
			return true;
		}
	}
}
