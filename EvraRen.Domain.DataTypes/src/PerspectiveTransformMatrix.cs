/*
 * Serializable holder for a perspective transform's eight coefficients plus a validity flag. It
 * converts to and from SharedCvTypes.Transformation, which does the actual point mapping.
 * Instances come from a Transformation, Identity or CreateTranslation, and Invalidate clears the
 * flag while keeping the coefficients. With EmitDefaultValue off, zero coefficients and a false
 * flag are omitted, and missing members read back as zero or false.
 */
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using SharedCvTypes;
using CvTransformationMatrixData = SharedCvTypes.Transformation;

namespace EvraRen.Domain.DataTypes
{
    /// <summary>
    /// This struct represents storing of a perspective transformation matrix inside.
    /// </summary>
    [DataContract(Name = "PTM")]
    public struct PerspectiveTransformMatrix
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the DataTypes.Dic.PerspectiveTransformMatrix struct.
        /// </summary>
        /// <param name="src">The DataTypes.Dic.Transformation from which the matrix should be taken.</param>
        public PerspectiveTransformMatrix(CvTransformationMatrixData src)
            : this()
        {
            // A null source gives IsValid false, with every coefficient left at zero by the
            // chained this() call.
            IsValid = (src != null);
            if (src != null)
            {
                Sxx = src.Sxx;
                Sxy = src.Sxy;
                Syx = src.Syx;
                Syy = src.Syy;
                Tx = src.Tx;
                Ty = src.Ty;
                Px = src.Px;
                Py = src.Py;
            }
        }

        #endregion

        #region Static methods and properties

        public static PerspectiveTransformMatrix Identity()
        {
            return new PerspectiveTransformMatrix
            {
                IsValid = true,
                Sxx = 1,
                Sxy = 0,
                Syx = 0,
                Syy = 1,
                Tx = 0,
                Ty = 0,
                Px = 0,
                Py = 0
            };
        }
        public static PerspectiveTransformMatrix? CreateTranslation(DoublePoint src, DoublePoint dst)
        {
            // Returns null rather than an invalid matrix when either point is invalid; otherwise
            // the matrix is built from Transformation.CreateTranslation.
            if (!src.IsValid || !dst.IsValid)
                return null;
            PointD srcPd = src.ToPointD(), dstPd = dst.ToPointD();
            return new PerspectiveTransformMatrix(Transformation.CreateTranslation(srcPd, dstPd));
        }

        #endregion

        #region Methods

        public DoublePoint MapPoint(DoublePoint pt)
        {
            // Validity is ignored, so an invalidated or null-sourced matrix still maps with its
            // stored coefficients; callers that need the check must read IsValid first.
            return new DoublePoint(ToDicTransformation(ignoreValidity: true).MapPoint(pt.ToPointD()));
        }

        #endregion

        private CvTransformationMatrixData ToDicTransformation(bool ignoreValidity)
        {
            // The Transformation constructor takes coefficients in the order Sxx, Sxy, Tx, Syx,
            // Syy, Ty, Px, Py, unlike the field order; any edit must keep this order, which
            // matches the extension method below.
            if (IsValid || ignoreValidity)
                return new CvTransformationMatrixData(Sxx, Sxy, Tx, Syx, Syy, Ty, Px, Py);
            return null;
        }

        /// <summary>
        /// IsValid is serialized under the short name V, in line with the compact contract name
        /// PTM.
        /// </summary>
        [DataMember(Name = "V", EmitDefaultValue = false)]
        public bool IsValid;
        [DataMember(EmitDefaultValue = false)]
        public double Sxx;
        [DataMember(EmitDefaultValue = false)]
        public double Sxy;
        [DataMember(EmitDefaultValue = false)]
        public double Syx;
        [DataMember(EmitDefaultValue = false)]
        public double Syy;
        [DataMember(EmitDefaultValue = false)]
        public double Tx;
        [DataMember(EmitDefaultValue = false)]
        public double Ty;
        [DataMember(EmitDefaultValue = false)]
        public double Px;
        [DataMember(EmitDefaultValue = false)]
        public double Py;

        /// <summary>
        /// Marks this transformation unvalid by returning a new transformation (that is unvalid).
        /// </summary>
        /// <returns>A transformation.</returns>
        public PerspectiveTransformMatrix Invalidate()
        {
            // Coefficients are copied, so MapPoint and ToDicTransformation with ignoreValidity
            // still see the old matrix after invalidation.
            return new PerspectiveTransformMatrix
            {
                IsValid = false,
                Sxx = Sxx,
                Sxy = Sxy,
                Syx = Syx,
                Syy = Syy,
                Tx = Tx,
                Ty = Ty,
                Px = Px,
                Py = Py,
            };
        }
    }

    /// <summary>
    /// Nullable counterpart of the private ToDicTransformation: a missing matrix yields null, and
    /// an invalid one yields null unless ignoreValidity is set.
    /// </summary>
    public static class PerspectiveTransformMatrixExtensions
    {
        /// <summary>
        /// Returns this as DataTypes.Dic.Transformation, null if there is no matrix or it is invalid and validity is not ignored.
        /// </summary>
        public static CvTransformationMatrixData ToDicTransformation(this PerspectiveTransformMatrix? mat, bool ignoreValidity)
        {
            if (mat == null)
                return null;
            PerspectiveTransformMatrix m = mat.Value;
            if (m.IsValid || ignoreValidity)
                return new CvTransformationMatrixData(m.Sxx, m.Sxy, m.Tx, m.Syx, m.Syy, m.Ty, m.Px, m.Py);
            return null;
        }
    }
}
