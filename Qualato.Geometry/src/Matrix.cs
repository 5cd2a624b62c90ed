using System;
using System.Linq;
using System.Text;

namespace Qualato.Geometry
{
	/// <summary>
	/// Row-major storage: element (row, col) sits at row*Width + col, e.g. (1, 2) in a 3-wide
	/// matrix is index 5.
	/// </summary>
	public class Matrix<T>
	{
		private readonly Size2<int> _size;

		private readonly T[] _data;

		public Matrix(Size2<int> size, T[] data, bool copyData)
		{
			if (size.Width < 0) 
				throw new ArgumentException("size.Width < 0");
			if (size.Height < 0) 
				throw new ArgumentException("size.Height < 0");
			if (data == null) 
				throw new ArgumentNullException("data");
			// Area is Width*Height, so a 3-wide, 2-high size needs exactly 6 elements and a zero
			// dimension needs an empty array.
			if (data.Length != size.Area) 
				throw new ArgumentException("data.Length != size.Area");

			_size = size;

			// Without copying, the matrix and the caller share one array, so later writes through
			// either are seen by both.
			if (copyData)
			{
				_data = new T[data.Length];
				Array.Copy(data, _data, data.Length);
			}
			else
			{
				_data = data;
			}


		}
		
		/// <summary>
		/// Takes height before width, the reverse of the Size2 constructor.
		/// </summary>
		public Matrix(int height, int width, T[] data, bool copyData):
			this(new Size2<int>(width, height), data, copyData)
		{}

		public Matrix(int height, int width):
			this(height, width, new T[width * height], false)
		{}

		public Matrix(Size2<int> size):
			this(size, new T[size.Area], false)
		{}

		/// <summary>
		/// Returns the live backing array, not a copy; writes through it skip the row and column
		/// checks.
		/// </summary>
		public T[] Data
		{
			get { return _data; }
		}

		public int Height
		{
			get { return _size.Height; }
		}

		public int Width
		{
			get { return _size.Width; }
		}

		public Size2<int> Size
		{
			get { return _size; }
		}

		public bool IsSquare
		{
			get { return Width == Height; }
		}

		public T Get(int row, int col)
		{
			AssertAccess(row, col);

			return Data[row*Width + col];
		}

		public T Get(Point2<int> pt)
		{
			return Get(pt.Y, pt.X);
		}

		public void Set(int row, int col, T value)
		{
			AssertAccess(row, col);

			Data[row * Width + col] = value;
		}

		public void Set(Point2<int> pt, T value)
		{
			Set(pt.Y, pt.X, value);
		}

		public override string ToString()
		{
			var sb = new StringBuilder();

			// Header reads e.g. "Matrix 2x3-Double", followed by one tab-separated line per row.
			sb.AppendFormat("Matrix {0}x{1}-{2}", Height, Width, typeof(T).Name);
			sb.AppendLine();

			for (int i = 0; i < Height; ++i)
				sb.AppendLine(String.Join("\t", Data.Skip(i*Width).Take(Width)));

			return sb.ToString();
		}

		private void AssertAccess(int row, int col)
		{
			if (row < 0 || row >= Height)
				throw new ArgumentOutOfRangeException("row");
			if (col < 0 || col >= Width)
				throw new ArgumentOutOfRangeException("col");
		}
	}
}
