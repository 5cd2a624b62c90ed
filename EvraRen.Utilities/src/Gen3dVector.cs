using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace EvraRen.Utilities
{
    /// <summary>
    /// A vector in 3D space. Equality is tolerant: components that differ by no more than the
    /// comparison epsilon (see <see cref="SetComparisonEpsilon"/>) count as equal.
    /// </summary>
    public struct Gen3dVector
    {
        private static readonly Regex NumberRegex =
            new Regex(@"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?", RegexOptions.Compiled);

        private static double _comparisonEpsilon;

        public double X;
        public double Y;
        public double Z;

        public Gen3dVector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Sets the tolerance of Equals for all vectors. While it is above 0, all vectors share
        /// one hash code, so that equal vectors always hash alike.
        /// </summary>
        public static void SetComparisonEpsilon(double epsilon)
        {
            _comparisonEpsilon = epsilon;
        }

        /// <summary>
        /// Reads the three numbers that follow a name, e.g. "vertex 1.0 2e-1 -3" or
        /// "normal 0 0 1"; null when there are not three.
        /// </summary>
        public static Gen3dVector? FromNamedStringOrNull(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;

            var numbers = NumberRegex.Matches(text);
            if (numbers.Count != 3) return null;

            return new Gen3dVector(
                double.Parse(numbers[0].Value, CultureInfo.InvariantCulture),
                double.Parse(numbers[1].Value, CultureInfo.InvariantCulture),
                double.Parse(numbers[2].Value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads three 32-bit floats, as in binary STL.
        /// </summary>
        public static Gen3dVector FromBinary(BinaryReader reader)
        {
            var x = reader.ReadSingle();
            var y = reader.ReadSingle();
            var z = reader.ReadSingle();
            return new Gen3dVector(x, y, z);
        }

        public void SaveAsBinary(BinaryWriter writer)
        {
            writer.Write((float)X);
            writer.Write((float)Y);
            writer.Write((float)Z);
        }

        public static Gen3dVector VectorProduct(Gen3dVector a, Gen3dVector b)
        {
            return new Gen3dVector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        private double Length
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public Gen3dVector GetNormalized()
        {
            var length = Length;
            return length == 0 ? this : new Gen3dVector(X / length, Y / length, Z / length);
        }

        public static Gen3dVector operator -(Gen3dVector a, Gen3dVector b)
        {
            return new Gen3dVector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Gen3dVector operator -(Gen3dVector a)
        {
            return new Gen3dVector(-a.X, -a.Y, -a.Z);
        }

        /// <summary>
        /// The components in STL text form, each after a space, e.g. " 5.000000e-001 -2.000000e-001 8.000000e-001".
        /// </summary>
        public string ToASCIIStringWithPrefixedSpaces()
        {
            return " " + FormatStl(X) + " " + FormatStl(Y) + " " + FormatStl(Z);
        }

        private static string FormatStl(double value)
        {
            return value.ToString("0.000000e+000", CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Gen3dVector)) return false;

            var other = (Gen3dVector)obj;
            var epsilon = _comparisonEpsilon;
            return Math.Abs(X - other.X) <= epsilon && Math.Abs(Y - other.Y) <= epsilon && Math.Abs(Z - other.Z) <= epsilon;
        }

        public override int GetHashCode()
        {
            if (_comparisonEpsilon > 0) return 0;

            unchecked
            {
                var hash = 17;
                hash = hash * 23 + X.GetHashCode();
                hash = hash * 23 + Y.GetHashCode();
                hash = hash * 23 + Z.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);
        }
    }
}
