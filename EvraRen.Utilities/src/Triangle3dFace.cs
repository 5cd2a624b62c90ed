using System;
using System.IO;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Three dimensional triangle in 3D space, using its vertices and normal vector.
    /// Normal vector should always be perpendicular to P-Q-R plane.
    /// </summary>
    public sealed class Triangle3dFace : IBinaryExportable
    {
        /// <summary>
        /// Names the winding convention used when a normal is computed from the vertices; with the
        /// cross product (Q-P)x(R-P), LeftHandRule keeps that direction and RightHandRule negates
        /// it.
        /// </summary>
        public enum TriangleFaceDirection
        {
            LeftHandRule = 0,
            RightHandRule
        }
        #region Data
        /// <summary>
        /// Normal vector of triangle.
        /// </summary>
        public Gen3dVector Normal;
        /// <summary>
        /// First vertex of triangle.
        /// </summary>
        public Gen3dVector P;
        /// <summary>
        /// Second vertex of triangle.
        /// </summary>
        public Gen3dVector Q;
        /// <summary>
        /// Third vertex of triangle.
        /// </summary>
        public Gen3dVector R;
        #endregion
        #region Ctr
        /// <summary>
        /// Private ctr used to maintain loadability (old FromBinary() performed this anyway).
        /// </summary>
        private Triangle3dFace()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="p">First vertex of triangle.</param>
        /// <param name="q">Second vertex of triangle.</param>
        /// <param name="r">Third vertex of triangle.</param>
        /// <param name="normal">Normal vector of triangle.</param>
        public Triangle3dFace(Gen3dVector p, Gen3dVector q, Gen3dVector r, Gen3dVector normal)
        {
            // Stored as given, without normalizing or checking that it is perpendicular to the
            // P-Q-R plane.
            Normal = normal;
            P = p;
            Q = q;
            R = r;
        }
        
        /// <summary>
        /// Constructor. 
        /// Normal vector is computed AND normalized <b>always</b>.
        /// </summary>
        /// <param name="p">First vertex of triangle.</param>
        /// <param name="q">Second vertex of triangle.</param>
        /// <param name="r">Third vertex of triangle.</param>
        /// <param name="normalDir">Triangle face normal direction.</param>
        public Triangle3dFace(Gen3dVector p, Gen3dVector q, Gen3dVector r, TriangleFaceDirection normalDir)
            : this(p, q, r, ComputeNormal(p, q, r, normalDir))
        {
        }
        #endregion

        #region IBinaryExportable
        /// <summary>
        /// Save data as binary in predefined format.
        /// </summary>
        /// <param name="writer">Writer to save data.</param>
        public void SaveData(BinaryWriter writer)
        {
            // Binary facet layout: normal, then P, Q, R, then a two-byte attribute field; LoadData
            // reads back the same order.
            Normal.SaveAsBinary(writer);
            P.SaveAsBinary(writer);
            Q.SaveAsBinary(writer);
            R.SaveAsBinary(writer);
            // The attribute field is always written as zero.
            writer.Write((ushort)0);
        }

        /// <summary>
        /// Read data as binary in predefined format.
        /// </summary>
        /// <param name="reader">Reader to read data.</param>
        /// <param name="useLegacyFormat">True if stl file has old legacy stl format (before SFFC-992).</param>
        public void LoadData(BinaryReader reader, bool useLegacyFormat)
        {
            // The order must match SaveData; the useLegacyFormat flag has no effect on what is
            // read.
            Normal = Gen3dVector.FromBinary(reader);
            P = Gen3dVector.FromBinary(reader);
            Q = Gen3dVector.FromBinary(reader);
            R = Gen3dVector.FromBinary(reader);
            // The two-byte attribute field is read and discarded, so it is not kept on a round
            // trip.
            reader.ReadUInt16();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Compute normalized normal vector of triangle.
        /// This method respects the convention that triangle's vertices are always stored in 
        /// correct order to represent correct normal vector, depending on left or right hand rule.
        /// The direction or orientation is irrelevant.
        /// </summary>
        /// <param name="p">First vertex of triangle.</param>
        /// <param name="q">Second vertex of triangle.</param>
        /// <param name="r">Third vertex of triangle.</param>
        /// <param name="normalDir">Expected orientation of result.</param>
        /// <returns>Normalized normal vector of triangle.</returns>
        private static Gen3dVector ComputeNormal(Gen3dVector p, Gen3dVector q, Gen3dVector r, TriangleFaceDirection normalDir)
        {
            // The cross product of the edges P->Q and P->R, scaled to unit length; for example
            // P=(0,0,0), Q=(1,0,0), R=(0,1,0) gives (0,0,1).
            var result = Gen3dVector.VectorProduct(q - p, r - p).GetNormalized();

            switch (normalDir)
            {
                case TriangleFaceDirection.LeftHandRule:
                    return result;
                case TriangleFaceDirection.RightHandRule:
                    // RightHandRule flips the cross product, so the same vertex order gives the
                    // opposite normal.
                    return -result;
                default:
                    throw new ArgumentOutOfRangeException("normalDir");
            }
        }
        #endregion

        #region Useful methods
        public override string ToString() { return String.Format("N:{0} P:{1} Q:{2} R:{3}", Normal, P, Q, R); }

        /// <summary>
        /// Create triangle with predefined parts.
        /// </summary>
        /// <param name="reader">Reader to read data.</param>
        /// <returns>Triangle.</returns>
        public static Triangle3dFace FromBinary(BinaryReader reader)
        {
            // Uses the empty private constructor because every field is filled by LoadData.
            var triangle = new Triangle3dFace();
            triangle.LoadData(reader, false);
            return triangle;
        }
        #endregion

        #region Export Methods
        /// <summary>
        /// Writes one text facet; the caller writes the surrounding "solid" line.
        /// </summary>
        internal void SaveAsASCII(TextWriter writer)
        {
            // Eg:
            // facet normal 5.000000e-001 -2.000000e-001 8.000000e-001
            //       outer loop
            //              vertex  3.310169e+002 1.297290e+002 6.807796e-311
            //              vertex  3.314223e+002 1.308483e+002 6.814986e-311
            //              vertex  3.309079e+002 1.265345e+002 1.912311e+001
            //       endloop
            // endfacet

            writer.WriteLine("   facet normal" + Normal.ToASCIIStringWithPrefixedSpaces());
            writer.WriteLine("      outer loop");
            writer.WriteLine("         vertex" + P.ToASCIIStringWithPrefixedSpaces());
            writer.WriteLine("         vertex" + Q.ToASCIIStringWithPrefixedSpaces());
            writer.WriteLine("         vertex" + R.ToASCIIStringWithPrefixedSpaces());
            writer.WriteLine("      endloop");
            writer.WriteLine("   endfacet");
        }
        #endregion

        #region Equality

        public override bool Equals(object obj)
        {
            var other = obj as Triangle3dFace;
            // The 'as' cast already yields null for a null obj or another type, so the null check
            // on obj is redundant but harmless.
            return obj != null && other != null && 
                Normal.Equals(other.Normal) &&
                P.Equals(other.P) &&
                Q.Equals(other.Q) &&
                R.Equals(other.R);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 17;
                // Hash is combined with 17 and 23 inside unchecked, so overflow wraps instead of
                // throwing.
                hash = hash * 23 + Normal.GetHashCode();
                hash = hash * 23 + Q.GetHashCode();
                hash = hash * 23 + P.GetHashCode();
                hash = hash * 23 + Q.GetHashCode();
                return hash;
            }
        }

        #endregion
    }
}
