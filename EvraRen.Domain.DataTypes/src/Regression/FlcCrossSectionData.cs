using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.DataTypes.Regression
{
   /// <summary>
   /// Array of FLC data at a particular cross section (specific distance from the center of the specimen).
   /// </summary>
   public class FlcCrossSectionData
   {
      #region Fields

      /// <summary>
      /// Major true strains corresponding to the positions. 
      /// <see cref="Positions"/> and <see cref="MajorTrueStrains"/> must have the same number of positions, and n-th position corresponds to the n-th <see cref="Positions"/> value.
      /// The length of <see cref="MajorTrueStrains"/> is assumed to be <see cref="Positions"/>.Count.
      /// </summary>
      private readonly IList<double?> _majorTrueStrains;

      /// <summary>
      /// Minor true strains corresponding to the positions.
      /// <see cref="Positions"/> and <see cref="MinorTrueStrains"/> must have the same number of positions, and n-th position corresponds to the n-th <see cref="Positions"/> value.
      /// The length of <see cref="MinorTrueStrains"/> is assumed to be <see cref="Positions"/>.Count.
      /// </summary>
      private readonly IList<double?> _minorTrueStrains;

      /// <summary>
      /// Positions along OX axis in section data.
      /// <see cref="Positions"/> and <see cref="MajorTrueStrains"/>/<see cref="MinorTrueStrains"/> must have the same number of positions, and n-th position corresponds to the n-th <see cref="Positions"/> value.
      /// <see cref="Positions"/> must be strictly increasing: for every i, Position[i + 1] > Position[i]
      /// </summary>
      private readonly List<double> _positions;

      #endregion

      #region Constructor

      /// <summary>   
      /// Constructs new FLC section data without copying the input vectors.
      /// </summary>
      /// <param name="positions">Positions along the section (OX axis) in mm.</param>
      /// <param name="majorTrueStrains">Major true strains (OY axis) corresponding to <paramref name="positions"> positions</paramref>.</param>
      /// <param name="minorTrueStrains">Positions minor true strains (OY axis) corresponding to <paramref name="positions"> positions</paramref>.</param>
      public FlcCrossSectionData(List<double> positions, IList<double?> majorTrueStrains, IList<double?> minorTrueStrains)
      {
         if (positions == null)
         {
            throw new ArgumentNullException("positions");
         }
         
         if (majorTrueStrains == null)
         {
            throw new ArgumentNullException("majorTrueStrains");
         }
         
         if (minorTrueStrains == null)
         {
            throw new ArgumentNullException("minorTrueStrains");
         }

         LegacyContract.Requires<ArgumentException>(positions.Count == majorTrueStrains.Count);
         LegacyContract.Requires<ArgumentException>(positions.Count == minorTrueStrains.Count);

         // Each adjacent pair is checked, so equal neighbours are rejected as well; binary search
         // and interpolation in FlcAnalyzer depend on this.
         if (positions.Zip(positions.Skip(1), (p0, p1) => new { p0, p1 }).Any(a => a.p0 >= a.p1))
         {
            throw new ArgumentException("positions must be increasing.");
         }

         // The lists are stored by reference, so a later change by the caller changes this data
         // and can break the checks above.
         _positions = positions;
         _majorTrueStrains = majorTrueStrains;
         _minorTrueStrains = minorTrueStrains;
      }

      #endregion

      #region Public properties

      /// <summary>
      /// Gets the positions along the OX axis.
      /// </summary>
      public List<double> Positions
      {
         get { return _positions; }
      }

      /// <summary>
      /// Gets the <see cref="MajorTrueStrains"/> corresponding to the positions. 
      /// <see cref="Positions"/> and <see cref="MajorTrueStrains"/> must have the same number of positions, and n-th position corresponds to the n-th <see cref="Positions"/> value.
      /// The length of <see cref="MajorTrueStrains"/> is assumed to be <see cref="Positions"/>.Count.
      /// </summary>
      public IList<double?> MajorTrueStrains
      {
         get { return _majorTrueStrains; }
      }

      /// <summary>
      /// Gets the <see cref="MinorTrueStrains"/> corresponding to the positions. 
      /// <see cref="Positions"/> and <see cref="MinorTrueStrains"/> must have the same number of positions, and n-th position corresponds to the n-th <see cref="Positions"/> value.
      /// The length of <see cref="MinorTrueStrains"/> is assumed to be <see cref="Positions"/>.Count.
      /// </summary>
      public IList<double?> MinorTrueStrains
      {
         get { return _minorTrueStrains; }
      }

      #endregion

      #region Public static methods

      /// <summary>
      /// Fills missing positions with interpolated values.
      /// </summary>
      /// <remarks>
      /// Missing values are first and last values, and empty values in the middle of the sequence (not contiguous ranges in the middle).
      /// If there exists a missing value in the ]first, last[ open-ended intervals, it's replaced with corresponding interpolated result.
      /// First and last are assigned next non-empty.
      /// </remarks>
      /// <param name="positions">Positions to fix.</param>
      /// <returns>Fixed positions.</returns>
      public static List<double> InterpolateMissingPositions(IList<double?> positions)
      {
         if (positions == null)
         {
            throw new ArgumentNullException("positions");
         }

         LegacyContract.Requires<ArgumentException>(positions.Count > 1);

         // Two valid values are needed so that any gap, including one at the start or end, has a
         // pair of anchors for linear interpolation or extrapolation.
         int firstIndexOfValidValue = positions.IndexOfFirst(a => a.HasValue, 0);
         int secondIndexOfValidValue = positions.IndexOfFirst(a => a.HasValue, firstIndexOfValidValue + 1);
         if (secondIndexOfValidValue == -1)
         {
            throw new ArgumentException("position doesn't contain two valid values.");
         }

         int leftIndexOfValidValue = -1;
         int rightIndexOfValidValue = -1;
         var ret = new List<double>();

         for (int i = 0; i < positions.Count; i++)
         {
            double? value = positions[i];
            if (value.HasValue)
            {
               // The four indices slide forward at each valid value: right and left are the two
               // latest valid values behind i, and first and second are the next two ahead.
               rightIndexOfValidValue = leftIndexOfValidValue;
               leftIndexOfValidValue = firstIndexOfValidValue;
               firstIndexOfValidValue = secondIndexOfValidValue;
               secondIndexOfValidValue = firstIndexOfValidValue == -1 
                                            ? -1 
                                            : positions.IndexOfFirst(a => a.HasValue, firstIndexOfValidValue + 1);
               ret.Add(value.Value);
            }
            else
            {
               int currIndexTail;
               int currIndexHead;

               // Anchors are chosen in order of preference: a gap between two valid values is
               // interpolated, leading gaps extrapolate from the next two, and trailing gaps
               // extrapolate from the last two.
               if (leftIndexOfValidValue != -1 && firstIndexOfValidValue != -1)
               {
                  currIndexTail = leftIndexOfValidValue;
                  currIndexHead = firstIndexOfValidValue;
               }
               else if (firstIndexOfValidValue != -1 && secondIndexOfValidValue != -1)
               {
                  currIndexTail = firstIndexOfValidValue;
                  currIndexHead = secondIndexOfValidValue;
               }
               else if (leftIndexOfValidValue != -1 && rightIndexOfValidValue != -1)
               {
                  currIndexTail = rightIndexOfValidValue;
                  currIndexHead = leftIndexOfValidValue;
               }
               else
               {
                  throw new InvalidOperationException("this shouldn't happen");
               }

               // x is the fraction of the way from tail to head. For example, tail 2 holding 10,
               // head 4 holding 14, and i = 3 give 12; an i outside the pair extrapolates along
               // the same line.
               double x = 1.0 * (i - currIndexTail) / (currIndexHead - currIndexTail);
               double y = 1 - x;
               ret.Add(y * positions[currIndexTail].Value + x * positions[currIndexHead].Value);
            }
         }

         return ret;
      }   

      #endregion
   }
}
