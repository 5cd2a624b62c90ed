using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Utilities
{
    public class VtkModel
    {
        #region Constructors

        /// <summary>
        /// Internal constructor used by parser.
        /// </summary>
        internal VtkModel()
        {
            // no init, will be filled later by used of internal properties
        }

        /// <summary>
        /// Creates <see cref="VtkModel"/> with points, title and triangles.
        /// </summary>
        public VtkModel(IList<VtkPoint> points, String title, IList<Int32> triangles)
        {
            if (triangles == null)
                throw new ArgumentNullException("triangles");

            // Points, title, and triangle count are checked through LegacyContract; triangles is
            // checked directly first because its count is read.
            LegacyContract.Requires<ArgumentNullException>(points != null, "points");
            LegacyContract.Requires<ArgumentException>(!String.IsNullOrEmpty(title));
            // Triangles must hold whole index triples.
            LegacyContract.Requires<ArgumentException>(triangles.Count % 3 == 0);

            Points = points;
            Title = title;
            Triangles = triangles;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets list of points.
        /// Point index in this list correspond to index in triangles indices.
        /// </summary>
        public IList<VtkPoint> Points { get; internal set; }

        /// <summary>
        /// Gets a title of model (mostly so called 'solid' name of STL model).
        /// Returns trimmed name.
        /// Can be empty, but never null.
        /// </summary>
        public String Title { get; internal set; }

        /// <summary>
        /// Gets indices to points.
        /// Points are belonging to triangle with the same count as Triangles count (divided by 3).
        /// First point i Points list have index 0, second point index 1 etc.
        /// </summary>
        public IList<Int32> Triangles { get; internal set; }

        /// <summary>
        /// Gets list of values mapped to Points by property name mapping.
        /// Values are mapped such that first value will correspond to first point etc.
        /// Each property name may or may not have all values (i.e. values may have different number of elements).
        /// VTK file can have no values and then this property should be null.
        /// Returns null in such a case or if no value can be found.
        /// Never returns empty collection.
        /// Property is read-write.
        /// </summary>
        public IDictionary<String, IList<Double>> Values { get; internal set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Checks whether model is valid.
        /// All properties must have non-null, non-empty, and plausible values.
        /// </summary>
        public Boolean IsValid
        {
            get
            {
                // Stricter than the constructor: the title must not be whitespace, and every value
                // list must match the point count.
                return Points != null && !String.IsNullOrWhiteSpace(Title) &&
                       Triangles != null && Triangles.Count % 3 == 0 &&
                       ( Values == null || Values.Values.All(a => a.Count == Points.Count));
            }
        }

        #endregion
    }
}
