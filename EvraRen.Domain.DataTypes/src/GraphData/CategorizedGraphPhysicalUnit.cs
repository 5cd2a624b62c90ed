/*
 * Pairs a graph physical unit with a data category and rejects any pair that the static table does
 * not allow. The constructor looks up the unit's allowed mask in PhysicalUnitToCategories and
 * checks it with HasFlag. It stores Unit and Category only when that check passes, and neither can
 * change afterwards.
 */
using System;
using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.GraphData
{
	public class CategorizedGraphPhysicalUnit
	{
		#region Static variables

		/// <summary>
		/// Each value is a flag mask of the categories allowed for that unit. HasFlag needs only
		/// the requested category's bits to be inside the mask, so Millimeter accepts Relative,
		/// Absolute, or Relative | Absolute combined.
		/// </summary>
		public static readonly Dictionary<GraphPhysicalUnit, GraphDataCategoryType> PhysicalUnitToCategories =
			new Dictionary<GraphPhysicalUnit, GraphDataCategoryType>
			{
				{GraphPhysicalUnit.Hertz,                      GraphDataCategoryType.None},
				{GraphPhysicalUnit.MegaPascal,                 GraphDataCategoryType.None},
				{GraphPhysicalUnit.Millimeter,                 GraphDataCategoryType.Relative | GraphDataCategoryType.Absolute},
				{GraphPhysicalUnit.MillimeterPerSecond,        GraphDataCategoryType.None},
				{GraphPhysicalUnit.MillimeterPerSecondSquared, GraphDataCategoryType.None},
				{GraphPhysicalUnit.MillimeterSquared,          GraphDataCategoryType.None},
				{GraphPhysicalUnit.Newton,                     GraphDataCategoryType.None},
				{GraphPhysicalUnit.NonDimensional,             GraphDataCategoryType.None},
				{GraphPhysicalUnit.Percentage,                 GraphDataCategoryType.None | GraphDataCategoryType.Strain},
				{GraphPhysicalUnit.Second,                     GraphDataCategoryType.None},
				{GraphPhysicalUnit.Degree,                     GraphDataCategoryType.Relative | GraphDataCategoryType.Absolute},
				{GraphPhysicalUnit.Radian,                     GraphDataCategoryType.Relative | GraphDataCategoryType.Absolute},
				{GraphPhysicalUnit.DegreePerSecond,            GraphDataCategoryType.None},
				{GraphPhysicalUnit.DegreePerSecondSquared,     GraphDataCategoryType.None},
				{GraphPhysicalUnit.RadianPerSecond,            GraphDataCategoryType.None},
				{GraphPhysicalUnit.RadianPerSecondSquared,     GraphDataCategoryType.None}
			};

		#endregion

		#region Public member functions

		public CategorizedGraphPhysicalUnit(GraphPhysicalUnit unit, GraphDataCategoryType category)
		{
			// A unit missing from the table makes this indexer throw KeyNotFoundException before
			// the category is checked.
			if (!PhysicalUnitToCategories[unit].HasFlag(category))
			{
				throw new ArgumentException("Invalid category type for the given unit");
			}
			Unit = unit;
			Category = category;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The private setters mean a pair can only be made through the checked constructor.
		/// </summary>
		public GraphPhysicalUnit Unit { get; private set; }
		public GraphDataCategoryType Category { get; private set; }

		#endregion
	}
}
