/*
 * Keeps only triangles whose three vertex indices are all marked valid; e.g. with validities
 * [true, false, true], the triangle (0, 1, 2) is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedCvTypes;

namespace EvraRen.Domain.DataTypes
{
	public static class DicTrianglesExtensions
	{
		public static IEnumerable<Vec3I> FilterTriangles(this IEnumerable<Vec3I> triangles, IList<bool> vertexValidities)
		{
			if (triangles == null)
				throw new ArgumentNullException("triangles");
			return from t in triangles
					 where vertexValidities[t.A] && vertexValidities[t.B] && vertexValidities[t.C]
					 select t;
		}
	}
}
