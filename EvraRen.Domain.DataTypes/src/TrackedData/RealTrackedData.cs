using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Regression;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities.DomainTools.DataModel;
using EvraRen.Utilities.DomainTools;
using Qualato.Geometry;

namespace EvraRen.Domain.DataTypes.TrackedData
{
	/// <summary>
	/// The data <see cref="DeformedPrimitives"/> corresponding to a specified deformation and tracked from some reference image.
	/// </summary>
	[SuppressMessage( "Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies",
		Justification = "this is used for measurement of deformation (strains)" )]
	[DataContract( Name = "RTD" )]
	public sealed class RealTrackedData : DeformedTrackedData
	{
		/// <summary>
		/// Creates an empty <see cref="RealTrackedData"/>
		/// </summary>
		public RealTrackedData()
		{
		}

		/// <summary>
		/// Creates <see cref="RealTrackedData"/> from <see cref="ReferenceTrackedData"/>
		/// </summary>
		/// <param name="referenceData"><see cref="ReferenceTrackedData"/> for transform with known primitives</param>
		/// <param name="primitivesCategory">An index identifying the category into which the used <paramref name="referenceData"/> primitives belong</param>
		public RealTrackedData( ReferenceTrackedData referenceData,
			DeformedPrimitiveCategory primitivesCategory )
			: base( referenceData, primitivesCategory )
		{
		}

		/// <summary>
		/// Returns deformation values for specified primitive type
		/// </summary>
		/// <param name="type">Requested primitive type</param>
		/// <param name="valueType">Requested value</param>
		/// <returns>Values corresponding to specified primitive type or <c>null</c> if not present in SubsetData</returns>
		public double?[] ExtractSourceVibrographyData( PrimitiveType type, GraphDataValueType valueType )
		{
			var source = this.FindPrimitiveByTypeIndex( type, -1 ) as ComputedPolygonArea;
			// Only the single computed polygon areas (grid area, PIV field; index -1) hold
			// full-field values; any other primitive, or none found, throws instead of returning null.
			if ( source == null )
				throw new NotSupportedException( "Primitive is not applicable for extraction of full-field data!" );

			return source.GetValues( valueType );
		}

		/// <summary>
		/// Returns FLC calculated from GridArea
		/// </summary>
		public double?[] ExtractFlcData( GraphDataValueType valueType )
		{
			var source = GetGridArea();

			// A missing or empty grid returns null instead of an empty array.
			if ( ( source == null ) || ( source.GridPoints.Length == 0 ) )
				return null;

			return source.GetValues( valueType );
		}

		/// <summary>
		/// Returns crack minor and major strain values computed from grid using FLC algorithm
		/// </summary>
		/// <param name="gridInfo">Information about grid and paths to detect cracks</param>
		/// <param name="crackMajorStrains">Output array of major strains computed along every path segment in <paramref name="gridInfo"/> (<c>NULL</c> if failed to compute)</param>
		/// <param name="crackMinorStrains">Output array of minor strains computed along every path segment in <paramref name="gridInfo"/> (<c>NULL</c> if failed to compute)</param>
		public void ExtractFlcData( IGridInfo gridInfo,
			out double?[] crackMajorStrains, out double?[] crackMinorStrains )
		{
			if ( gridInfo == null )
				throw new ArgumentNullException( "gridInfo" );

			var gridData = GetGridArea();

			// The out parameters must be set before any early return.
			crackMajorStrains = null;
			crackMinorStrains = null;

			// With no grid, no grid points or no paths, both outputs stay null instead of becoming
			// empty arrays.
			if ( ( gridData == null ) || ( gridInfo.GridPoints.Length == 0 ) || ( gridInfo.SelectedPaths == null ) )
				return;

			// One slot per selected path, indexed like SelectedPaths, so callers can match each
			// result to its path; skipped or failed paths stay null.
			crackMajorStrains = new double?[ gridInfo.SelectedPaths.Length ];
			crackMinorStrains = new double?[ gridInfo.SelectedPaths.Length ];

			for ( var p = 0 ; p < gridInfo.SelectedPaths.Length ; p++ )
			{
				var selectedPath = gridInfo.SelectedPaths[ p ];
				var gridPathPositions = selectedPath.GetPathPointsPositions( gridData );

				// because single position has no sense as selected path
				if ( gridPathPositions.Count( item => item.HasValue ) < 2 )
					continue;

				var crackE1Strains = selectedPath.Points.Select( point => gridData.GetSelectedPointValue( point, GraphDataValueType.StrainE1 ) ).ToArray();
				var crackE2Strains = selectedPath.Points.Select( point => gridData.GetSelectedPointValue( point, GraphDataValueType.StrainE2 ) ).ToArray();

				// Gaps in the path positions are filled by interpolation before analysis, while
				// the strain arrays keep their nulls per point.
				var crossSectionData = new FlcCrossSectionData
					( FlcCrossSectionData.InterpolateMissingPositions( gridPathPositions ),
					  crackE1Strains, crackE2Strains );

				// Settings are read again for each path, so every path uses the value current at
				// the moment it is analysed.
				var settings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
				var relativeSize = settings.PostProcessingParameters.FlcAnalysisRelativespecimenSize;

				// A non-positive relative specimen size turns off crack analysis: every path keeps
				// a null entry, though the arrays still have one slot per selected path.
				if ( relativeSize > 0 )
				{
					var analyzer = new FlcAnalyzer( new FlcAnalyzer.Params() { RelativeSizeOfSpecimen = relativeSize } );
					double sourcePositionOfNeckInCrossSection;
					Func<double, double> majorStrainPredictor, minorStrainPredictor;
					bool[] usedCorners;

					// A failed analysis leaves both predictors unused; the strains for this path
					// become null rather than throwing, so one bad path never stops the others.
					var isOk = analyzer.AnalyzeCrossSection( crossSectionData, out sourcePositionOfNeckInCrossSection, out majorStrainPredictor, out minorStrainPredictor, out usedCorners ) == FlcAnalysisResult.OK;

					crackMajorStrains[ p ] = !isOk ? ( double? )null : majorStrainPredictor( sourcePositionOfNeckInCrossSection );
					crackMinorStrains[ p ] = !isOk ? ( double? )null : minorStrainPredictor( sourcePositionOfNeckInCrossSection );
				}
			}
		}
	}
}
