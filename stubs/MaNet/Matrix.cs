// Stand-in for the MaNet matrix library, which no registry serves: only the members the project
// calls (005's PolynomFitter, 003's fitting filters, resampler and point locator). A dense matrix
// held as rows (Array); Solve gives the solution of A·X = B, for a square A exactly and for more
// rows than columns in the least-squares sense (QR decomposition of MathNet.Numerics).
using System;
using MathNet.Numerics.LinearAlgebra;

namespace MaNet
{
    public class Matrix
    {
        public Matrix(int rows, int columns)
        {
            Array = new double[rows][];
            for (int i = 0; i < rows; i++)
                Array[i] = new double[columns];
        }

        /// <summary>A column of <paramref name="rows"/> values.</summary>
        public Matrix(int rows) : this(rows, 1)
        {
        }

        public double[][] Array { get; }

        public double Get(int row, int column) => Array[row][column];

        public void Set(int row, int column, double value) => Array[row][column] = value;

        public Matrix Solve(Matrix b)
        {
            if (b.Array.Length != Array.Length)
                throw new ArgumentException("Matrix row dimensions must agree.");
            if (Array.Length < Array[0].Length)
                throw new ArgumentException("Matrix has fewer rows than columns.");

            var a = Matrix<double>.Build.DenseOfRowArrays(Array);
            var rhs = Matrix<double>.Build.DenseOfRowArrays(b.Array);
            var x = a.RowCount == a.ColumnCount ? a.LU().Solve(rhs) : a.QR().Solve(rhs);

            var result = new Matrix(x.RowCount, x.ColumnCount);
            for (int i = 0; i < x.RowCount; i++)
                for (int j = 0; j < x.ColumnCount; j++)
                    result.Array[i][j] = x[i, j];
            return result;
        }
    }
}
