using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.DataTypes.Regression
{
   /// <summary>
   /// This class provides method to analyze Forming Limit Curve (FLC) cross section data.
   /// </summary>
   public class FlcAnalyzer
   {
      /// <summary>
      /// Represents parameters used by FlcAnalyzer while it is performing analysis.
      /// </summary>
      public class Params : EvraRen.Utilities.MemberwiseEqualityAndClonableObject
      {
         #region Constants

         /// <summary>
         /// The radius of the interval around the fracture position, used for crack position estimation.
         /// </summary>
         const double DefaultCrackEstimationRadiusMm = 4;

         /// <summary>
         /// The radius of the interval around the fracture position, used for inner boundary estimation.
         /// </summary>
         const double DefaultInnerBoundaryEstimationRadiusMm = 6;

         /// <summary>
         /// "Backup" value for the inner boundary position estimate, in case regression fails.
         /// </summary>
         const double DefaultInnerBoundaryFallbackPositionMm = 3;

         /// <summary>
         /// The base length of the regression area (the actual length is adjusted based on the ratio of the true strain).
         /// </summary>
         const double DefaultRegressionAreaBaseWidthMm = 10;

         #endregion

         #region Constructor

         /// <summary>
         /// Constructs parameters with a relative specimen size of 1.
         /// </summary>
         public Params()
         {
            // All millimetre radii and widths below scale linearly with this factor. For example,
            // 1.5 gives a crack estimation radius of 6 mm and a regression base width of 15 mm.
            RelativeSizeOfSpecimen = 1;
         }

         #endregion

         #region Public properties

         /// <summary>
         /// Gets or sets the relative size of the specimen (relative to the Arcan image).
         /// Other parameters are set relative to this one.
         /// </summary>
         public double RelativeSizeOfSpecimen { get; set; }

         #endregion

         #region Internal properties

         /// <summary>
         /// Gets radius of the interval around the fracture position, used for crack position estimation.
         /// </summary>
         internal double CrackEstimationRadiusMm
         {
            get { return RelativeSizeOfSpecimen * DefaultCrackEstimationRadiusMm; }
         }

         /// <summary>
         /// Gets radius of the interval around the fracture position, used for inner boundary estimation.
         /// </summary>
         internal double InnerBoundaryEstimationRadiusMm
         {
            get { return RelativeSizeOfSpecimen * DefaultInnerBoundaryEstimationRadiusMm; }
         }

         /// <summary>
         /// Gets "backup" value for the inner boundary position estimate, in case regression fails.
         /// </summary>
         internal double InnerBoundaryFallbackPositionMm
         {
            get { return RelativeSizeOfSpecimen * DefaultInnerBoundaryFallbackPositionMm; }
         }

         /// <summary>
         /// Gets the base length of the regression area (the actual length is adjusted based on the ratio of the true strain).
         /// </summary>
         internal double RegressionAreaBaseWidthMm
         {
            get { return RelativeSizeOfSpecimen * DefaultRegressionAreaBaseWidthMm; }
         }

         #endregion
      }

      #region Private constants

      /// <summary>
      /// Crack position estimation finds parabola in interval of <see cref="CrackEstimationRadiusPts"/> * 2 + 1 points around the crack position,
      ///  so it can offset the position by up to <see cref="CrackEstimationRadiusPts"/> points.
      /// </summary>
      private const int CrackEstimationRadiusPts = 2;

      /// <summary>
      /// Inner boundary estimation uses parabola with interval of this radius.
      /// </summary>
      private const int InnerBoundaryEstimationRadiusPts = 4;

      /// <summary>
      /// Minimal width of the regression interval.
      /// </summary>
      private const int EstimationAreaMinWidthPts = 5;

      #endregion

      #region Private fields

      /// <summary>
      /// Parameters represent the analysis configuration.
      /// </summary>
      private readonly Params _parameters;

      #endregion

      #region Constructor

      /// <summary>
      /// Constructs FlcAnalyzer given desired parameters.
      /// </summary>
      /// <param name="parameters">null is not valid.</param>
      public FlcAnalyzer(Params parameters)
      {
         if (parameters == null)
         {
            throw new ArgumentNullException("parameters");
         }

         // The parameters are cloned so a later change by the caller cannot alter an analysis that
         // is already configured. A non-positive size would give empty or inverted search ranges.
         LegacyContract.Requires<ArgumentException>(parameters.RelativeSizeOfSpecimen > 0);
         _parameters = (Params)parameters.Clone();
      }

      #endregion

      #region Public methods

      /// <summary>
      /// Processes FLC cross section data and computes the fracture position and corresponding strain functions.
      /// </summary>
      /// <param name="data">FLC cross section data to analyze.</param>
      /// <param name="crackPosition">Computed crack position.</param>
      /// <param name="majorTrueStrainByPosition">Computed function giving major true strain by position.</param>
      /// <param name="minorTrueStrainByPosition">Computed function giving minor true strain by position.</param>
      /// <param name="usedPositionsFlags">Flags indicating which positions were used in <paramref name="majorTrueStrainByPosition"/> and <paramref name="minorTrueStrainByPosition"/></param>
      /// <returns>Analysis status.</returns>
      public FlcAnalysisResult AnalyzeCrossSection(FlcCrossSectionData data,
                                                   out double crackPosition,
                                                   out Func<double, double> majorTrueStrainByPosition,
                                                   out Func<double, double> minorTrueStrainByPosition,
                                                   out bool[] usedPositionsFlags)
      {
         if (data == null)
         {
            throw new ArgumentNullException("data");
         }

         crackPosition = 0;
         majorTrueStrainByPosition = null;
         minorTrueStrainByPosition = null;
         usedPositionsFlags = null;

         // With fewer than 10 samples the crack fit, the inner edge windows and the two regression
         // areas cannot all find enough points.
         if (data.Positions.Count < 10)
         {
            return FlcAnalysisResult.NotEnoughPointsInSectionData;
         }

         FlcAnalysisResult status = ComputeCrackPosition(data, out crackPosition);
         if (status != FlcAnalysisResult.OK)
         {
            return status;
         }

         var leftArea = new int[2];
         var rightArea = new int[2];

         // Index 1 of the left area and index 0 of the right area are the inner edges, the ones
         // next to the crack, and they are found first. The outer edges, at leftArea[0] and
         // rightArea[1], are then measured from them.
         status = FindInnerEdge(data, crackPosition, isLeft: true, innerEdge: ref leftArea[1]);
         if (status != FlcAnalysisResult.OK)
         {
            return status;
         }

         status = FindInnerEdge(data, crackPosition, isLeft: false, innerEdge: ref rightArea[0]);
         if (status != FlcAnalysisResult.OK)
         {
            return status;
         }

         // The width depends on the strains at both inner edges, so it is computed only after both
         // edges succeed, and the same width is used on both sides.
         double areaWidth = GetRegressionAreaWidth(data, leftInnerEdge: leftArea[1], rightInnerEdge: rightArea[0]);

         status = FindOuterEdge(data, isLeft: true, innerEdge: leftArea[1], areaWidth: areaWidth, outerEdge: out leftArea[0]);
         if (status != FlcAnalysisResult.OK)
         {
            return status;
         }

         status = FindOuterEdge(data, isLeft: false, innerEdge: rightArea[0], areaWidth: areaWidth, outerEdge: out rightArea[1]);
         if (status != FlcAnalysisResult.OK)
         {
            return status;
         }

         usedPositionsFlags = new bool[data.Positions.Count];
         for (int i = 0; i < usedPositionsFlags.Length; i++)
         {
            // A position is flagged when it lies inside either closed interval [outer, inner] on
            // the left or [inner, outer] on the right; points between the two inner edges, near
            // the crack, are excluded.
            usedPositionsFlags[i] = (i >= leftArea[0] && i <= leftArea[1]) || (i >= rightArea[0] && i <= rightArea[1]);
         }

         Func<double, double> majorStrainByPosition = null;
         status = FitStrainData(data, leftArea: leftArea, rightArea: rightArea, fitMajorStrain: true, strainByPosition: ref majorStrainByPosition);
         if (status != FlcAnalysisResult.OK)
         {
            return status;
         }

         majorTrueStrainByPosition = majorStrainByPosition;

         Func<double, double> thicknessStrainByPosition = null;
         // The second fit is of thickness strain, -(major + minor), not of minor strain. Minor
         // strain is then recovered from volume constancy, major + minor + thickness = 0.
         status = FitStrainData(data, leftArea: leftArea, rightArea: rightArea, fitMajorStrain: false, strainByPosition: ref thicknessStrainByPosition);
         if (status != FlcAnalysisResult.OK)
         {
            return status;
         }

         // This closure captures both fitted functions, so minor strain is evaluated lazily on
         // each call.
         minorTrueStrainByPosition = x => -majorStrainByPosition(x) - thicknessStrainByPosition(x);

         return FlcAnalysisResult.OK;
      }

      #endregion

      #region Private methods

      /// <summary>
      /// Computes the fracture position.
      /// </summary>
      /// <param name="data">The FLC section data.</param>
      /// <param name="crackPosition">Computed fracture position.</param>
      /// <returns>Analysis status.</returns>
      private FlcAnalysisResult ComputeCrackPosition(FlcCrossSectionData data, out double crackPosition)
      {
         crackPosition = 0;
         // The search starts from the sample with the largest major strain. MaxAt is taken to
         // return -1 when no maximum exists.
         int indexOfMax = data.MajorTrueStrains.MaxAt();
         if (indexOfMax == -1)
         {
            return FlcAnalysisResult.FailedToComputeCrackPosition;
         }

         double valueAtMax = data.Positions[indexOfMax];

         int startPositionIndex, endPositionIndex;
         if (!FindRange(data,
                        startPositionMm: valueAtMax - _parameters.CrackEstimationRadiusMm,
                        endPostionMm: valueAtMax + _parameters.CrackEstimationRadiusMm,
                        startPositionIndex: out startPositionIndex,
                        endPositionIndex: out endPositionIndex))
         {
            return FlcAnalysisResult.FailedToComputeCrackPosition;
         }

         // The peak needs at least CrackEstimationRadiusPts samples on each side inside the
         // window, so the parabola has support on both sides of the maximum.
         if (startPositionIndex > indexOfMax - CrackEstimationRadiusPts)
         {
            // Fracture point is too close to the interval boundary.
            return FlcAnalysisResult.FailedToComputeCrackPosition;
         }

         if (endPositionIndex < indexOfMax + CrackEstimationRadiusPts)
         {
            // Fracture point is too close to the interval boundary.
            return FlcAnalysisResult.FailedToComputeCrackPosition;
         }

         List<RegressionPoint> regressionData = GetRegressionData(data, from: indexOfMax - CrackEstimationRadiusPts, to: indexOfMax + CrackEstimationRadiusPts, iStrain: 1);
         if (regressionData == null)
         {
            return FlcAnalysisResult.FailedToComputeCrackPosition;
         }

         var fitter = new PolynomFitter(order: 2, isInverse: false);
         double[] coeffs = fitter.FitPoly(regressionData);

         // Only a downward-opening parabola (c2 < 0) has a maximum. Its vertex -c1 / (2 c2) is the
         // crack position; for example, c1 = 4 and c2 = -1 give 2 mm.
         if (coeffs[2] >= 0)
         {
            return FlcAnalysisResult.FailedToComputeCrackPosition;
         }

         crackPosition = -coeffs[1] / (2.0 * coeffs[2]);

         return FlcAnalysisResult.OK;
      }

      /// <summary>
      /// Gets the data range for regression, suitable for regression.
      /// For major and minor strain this is the corresponding value at that position, otherwise the negated sum of major and minor strain.
      /// </summary>
      /// <param name="data">The section data.</param>
      /// <param name="from">The start of the regression region (index in data.Positions).</param>
      /// <param name="to">The end of the regression region (index in data.Positions).</param>
      /// <param name="iStrain">Indicates the strain_to_fit</param>
      /// <returns>The regression data all the strains are not null, otherwise returns null</returns>
      private List<RegressionPoint> GetRegressionData(FlcCrossSectionData data, int from, int to, int iStrain)
      {
         // An index range that runs off either end of the data yields null rather than an
         // exception, so callers treat it as a failed step.
         if (from < 0 || to >= data.Positions.Count)
         {
            return null;
         }

         var result = new List<RegressionPoint>();
         for (int i = from; i <= to; i++)
         {
            double position = data.Positions[i];
            double? value;
            // iStrain 1 selects major strain and 2 selects minor strain. Any other value gives
            // thickness strain, -(major + minor).
            if (iStrain == 1)
               value = data.MajorTrueStrains[i];
            else if (iStrain == 2)
               value = data.MinorTrueStrains[i];
            else
               value = -data.MajorTrueStrains[i] - data.MinorTrueStrains[i];

            // A single missing strain in the range rejects the whole range.
            if (value == null)
            {
               return null;
            }

            result.Add(new RegressionPoint { X = position, Y = value.Value });
         }

         return result;
      }

      /// <summary>
      /// Computes index of the interval inner boundary.
      /// </summary>
      /// <param name="data">The data to analyze.</param>
      /// <param name="crackPosition">Fracture position.</param>
      /// <param name="isLeft">left is true in the case of left boundary to find and false for the right boundary</param>
      /// <param name="innerEdge">Computed index in <paramref name="data"/>, corresponding to inner boundary position.</param>
      /// <returns>Analysis status.</returns>
      private FlcAnalysisResult FindInnerEdge(FlcCrossSectionData data, double crackPosition, bool isLeft, ref int innerEdge)
      {
         int startPositionIndex, endPositionIndex;
         double startPositionMm = isLeft ? crackPosition - _parameters.InnerBoundaryEstimationRadiusMm : crackPosition;
         double endPostionMm = isLeft ? crackPosition : crackPosition + _parameters.InnerBoundaryEstimationRadiusMm;

         if (!FindRange(data,
                        startPositionMm: startPositionMm,
                        endPostionMm: endPostionMm,
                        startPositionIndex: out startPositionIndex,
                        endPositionIndex: out endPositionIndex))
         {
            // No useful data around the boundary.
            return FlcAnalysisResult.FailedToFindInnerBoundaryForRegression;
         }

         if (isLeft)
         {
            // The CrackEstimationRadiusPts samples nearest the crack are dropped from the search,
            // since the crack fit itself may be off by up to that many points.
            endPositionIndex -= CrackEstimationRadiusPts;
         }
         else
         {
            startPositionIndex += CrackEstimationRadiusPts;
         }

         // There are not enough points in the possible interval to run the estimation. 
         if (endPositionIndex - startPositionIndex + 1 < InnerBoundaryEstimationRadiusPts)
         {
            return FlcAnalysisResult.FailedToFindInnerBoundaryForRegression;
         }

         // The inner edge is taken where local curvature (the c2 of a parabola fitted to the major
         // strain) is largest. A 3-point window and a wider window of
         // InnerBoundaryEstimationRadiusPts + 1 points each vote for an index.
         int maxIndex = -1;
         double maxCoeff = double.MinValue;
         var fitter = new PolynomFitter(order: 2, isInverse: false);

         for (int i = startPositionIndex; i <= endPositionIndex; i++)
         {
            List<RegressionPoint> regressionData = GetRegressionData(data, from: i - 1, to: i + 1, iStrain: 1);
            if (regressionData == null)
            {
               return FlcAnalysisResult.FailedToFindInnerBoundaryForRegression;
            }

            double[] coeffs = fitter.FitPoly(regressionData);

            if (coeffs[2] > maxCoeff)
            {
               maxIndex = i;
               maxCoeff = coeffs[2];
            }
         }

         int maxIndexWithBiggerInterval = -1;
         double maxCoeffWithBiggerInterval = double.MinValue;
         for (int i = startPositionIndex; i <= endPositionIndex; i++)
         {
            List<RegressionPoint> regressionData = GetRegressionData(data, from: i - InnerBoundaryEstimationRadiusPts / 2, to: i + InnerBoundaryEstimationRadiusPts / 2, iStrain: 1);
            if (regressionData == null)
            {
               return FlcAnalysisResult.FailedToFindInnerBoundaryForRegression;
            }

            double[] coeffs = fitter.FitPoly(regressionData);

            if (coeffs[2] > maxCoeffWithBiggerInterval)
            {
               maxIndexWithBiggerInterval = i;
               maxCoeffWithBiggerInterval = coeffs[2];
            }
         }

         // The sharper index is accepted only when both window sizes agree to within fewer than
         // CrackEstimationRadiusPts points. Otherwise a fixed distance from the crack is used, and
         // that sample must hold both strains.
         if (Math.Abs(maxIndex - maxIndexWithBiggerInterval) < CrackEstimationRadiusPts)
         {
            innerEdge = maxIndex;
            if (data.MinorTrueStrains[innerEdge] == null)
            {
               return FlcAnalysisResult.FailedToFindInnerBoundaryForRegression;
            }
         }
         else
         {
            double fallbackPosition = isLeft ? crackPosition - _parameters.InnerBoundaryFallbackPositionMm : crackPosition + _parameters.InnerBoundaryFallbackPositionMm;
            if (FindPosition(data, fallbackPosition, out innerEdge))
            {
               if (data.MajorTrueStrains[innerEdge] == null || data.MinorTrueStrains[innerEdge] == null)
               {
                  return FlcAnalysisResult.FailedToFindInnerBoundaryForRegression;
               }
            }
            else
            {
               return FlcAnalysisResult.FailedToFindInnerBoundaryForRegression;
            }
         }

         return FlcAnalysisResult.OK;
      }

      /// <summary>
      /// Computes the length of the regression area in which partial true strains will be computed.
      /// </summary>
      /// <param name="data">The FLC section data.</param>
      /// <param name="leftInnerEdge">Index in <paramref name="data"/>s.Positions of the left inner edge of the area.</param>
      /// <param name="rightInnerEdge">Index in <paramref name="data"/>s.Positions of the right inner edge of the area.</param>
      /// <returns>The length of the regression area.</returns>
      private double GetRegressionAreaWidth(FlcCrossSectionData data, int leftInnerEdge, int rightInnerEdge)
      {
         double avgMinorStrain = 0.5 * (data.MinorTrueStrains[leftInnerEdge].Value + data.MinorTrueStrains[rightInnerEdge].Value);
         double avgMajorStrain = 0.5 * (data.MajorTrueStrains[leftInnerEdge].Value + data.MajorTrueStrains[rightInnerEdge].Value);

         // The base width is scaled by 1 + minor/major. For example, with a 10 mm base, major 0.4
         // and minor -0.1, the width is 10 * 0.75 = 7.5 mm. Zero average major strain divides by
         // zero, and a result of zero or below puts the outer edge on the wrong side.
         return _parameters.RegressionAreaBaseWidthMm * (1 + avgMinorStrain / avgMajorStrain);
      }

      /// <summary>
      /// Computes index of the interval outer boundary.
      /// </summary>
      /// <param name="data">The data to analyze.</param>
      /// <param name="isLeft">Determines if we want to estimate the outer edge on the left or right.</param>
      /// <param name="innerEdge">Index in <paramref name="data"/> indicating corresponding inner edge position.</param>
      /// <param name="areaWidth">The width of the regression area to use for estimation.</param>
      /// <param name="outerEdge">Computed index in <paramref name="data"/> indicating outer edge position.</param>
      /// <returns>Analysis status.</returns>
      private FlcAnalysisResult FindOuterEdge(FlcCrossSectionData data, bool isLeft, int innerEdge, double areaWidth, out int outerEdge)
      {
         // The outer edge lies areaWidth millimetres outward from the inner edge and snaps to the
         // nearest sample; if it falls beyond the data, analysis fails.
         double outerEdgeCoordination = data.Positions[innerEdge] + (isLeft ? -areaWidth : areaWidth);
         if (!FindPosition(data, outerEdgeCoordination, out outerEdge))
         {
            return FlcAnalysisResult.FailedToFindOuterBoundaryForRegression;
         }

         return FlcAnalysisResult.OK;
      }

      /// <summary>
      /// Computes a function, approximating the true strain function in a region where the data is reliable.
      /// </summary>
      /// <param name="data">The FLC section data.</param>
      /// <param name="leftArea">Indices in <paramref name="data"/>.Positions array indicating the edges of the left reliable area.</param>
      /// <param name="rightArea">Indices in <paramref name="data"/>.Positions array indicating the edges of the right reliable area.</param>
      /// <param name="fitMajorStrain">True to fit major strain, false to fit the thickness strain (negated sum of major and minor strain).</param>
      /// <param name="strainByPosition">Computed strain function</param>
      /// <returns>Analysis status.</returns>
      private FlcAnalysisResult FitStrainData(FlcCrossSectionData data, int[] leftArea, int[] rightArea, bool fitMajorStrain, ref Func<double, double> strainByPosition)
      {
         List<RegressionPoint> leftRegressionData = GetRegressionData(data, from: leftArea[0], to: leftArea[1], iStrain: fitMajorStrain ? 1 : 3);
         if (leftRegressionData == null)
         {
            return FlcAnalysisResult.FailedToFitStrainData;
         }

         List<RegressionPoint> rightRegressionData = GetRegressionData(data, from: rightArea[0], to: rightArea[1], iStrain: fitMajorStrain ? 1 : 3);
         if (rightRegressionData == null)
         {
            return FlcAnalysisResult.FailedToFitStrainData;
         }

         // An inverse fit models 1/strain as a quadratic, so the result is 1 / (c0 + c1 x + c2
         // x^2). It is undefined where that polynomial is zero, and input strains of zero give
         // infinite targets.
         var fitter = new PolynomFitter(order: 2, isInverse: true);
         Func<double, double> f = fitter.Fit(leftRegressionData.Concat(rightRegressionData).ToArray());
         if (f == null)
         {
            return FlcAnalysisResult.FailedToFitStrainData;
         }

         strainByPosition = f;
         return FlcAnalysisResult.OK;
      }

      /// <summary>
      /// Finds the index range of the data positions lying within the given position range.
      /// </summary>
      /// <param name="data">The data to search.</param>
      /// <param name="startPositionMm">Start position to search for.</param>
      /// <param name="endPostionMm">End position to search for.</param>
      /// <param name="startPositionIndex">start index of range</param>
      /// <param name="endPositionIndex">end index of range</param>
      /// <returns>True if find range, false otherwise.</returns>
      private bool FindRange(FlcCrossSectionData data, double startPositionMm, double endPostionMm, out int startPositionIndex, out int endPositionIndex)
      {
         endPositionIndex = -1;
         // FindPosition returns the nearest samples, which may lie just outside the requested
         // span. The checks below pull each end inward so the range holds only positions within
         // [start, end].
         if ((!FindPosition(data, startPositionMm, out startPositionIndex))
             || (!FindPosition(data, endPostionMm, out endPositionIndex)))
         {
            return false;
         }

         // the desired range of positions in the data,
         // is not completely contained in the data.
         if (data.Positions[startPositionIndex] < startPositionMm)
         {
            startPositionIndex = startPositionIndex + 1;
         }

         // the desired range of positions in the data,
         // is not completely contained in the data.
         if (data.Positions[endPositionIndex] > endPostionMm)
         {
            endPositionIndex = endPositionIndex - 1;
         }

         // The result is false when no sample lies inside the span, for example when the span is
         // narrower than the sample spacing.
         return startPositionIndex <= endPositionIndex;
      }

      /// <summary>
      /// Find the index corresponding to the point in the vector closest to the given position.
      /// </summary>
      /// <param name="data">The data to search.</param>
      /// <param name="positionMm">The position to search for.</param>
      /// <param name="positionIndex">index the data array corresponding to positionMm</param>
      /// <returns>True if found corresponding index, false otherwise.</returns>
      private bool FindPosition(FlcCrossSectionData data, double positionMm, out int positionIndex)
      {
         // This relies on Positions being strictly increasing, which the FlcCrossSectionData
         // constructor enforces. A miss returns the bitwise complement of the insertion index.
         int index = data.Positions.BinarySearch(positionMm);

         if (index >= 0)
         {
            positionIndex = index;
            return true;
         }

         index = ~index;
         // The position lies outside the range of the data vector.
         if (index == 0 || index == data.Positions.Count)
         {
            positionIndex = -1;
            return false;
         }

         // On a tie the higher index wins. For example, 1.5 between samples 1.0 and 2.0 picks 2.0.
         if (Math.Abs(positionMm - data.Positions[index]) <= Math.Abs(positionMm - data.Positions[index - 1]))
         {
            positionIndex = index;
         }
         else
         {
            positionIndex = index - 1;
         }

         return true;
      }
      #endregion
   }
}
