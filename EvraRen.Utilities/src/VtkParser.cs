using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace EvraRen.Utilities
{
    /// <summary>
    /// A point of a <see cref="VtkModel"/>.
    /// </summary>
    public struct VtkPoint
    {
        public float X;
        public float Y;
        public float Z;
    }

    /// <summary>
    /// Reads and writes triangle meshes as legacy ASCII VTK files: the title line, an unstructured
    /// grid (or poly data) of points and triangles, and point scalars as values.
    /// </summary>
    public class VtkParser
    {
        private const int VtkTriangleCellType = 5;

        public VtkModel Parse(string path)
        {
            using (var reader = new StreamReader(path))
            {
                var version = reader.ReadLine();
                if (version == null || !version.StartsWith("# vtk DataFile", StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException("Not a legacy VTK file.");

                var model = new VtkModel { Title = (reader.ReadLine() ?? string.Empty).Trim() };
                var tokens = new Tokens(reader);
                if (!string.Equals(tokens.Next(), "ASCII", StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException("Only ASCII VTK files are supported.");

                var triangles = new List<int>();
                var values = new Dictionary<string, IList<double>>();
                int pointCount = 0;
                string keyword;
                while ((keyword = tokens.NextOrNull()) != null)
                {
                    switch (keyword.ToUpperInvariant())
                    {
                        case "DATASET":
                            tokens.Next();
                            break;
                        case "POINTS":
                            pointCount = tokens.NextInt();
                            tokens.Next();
                            var points = new List<VtkPoint>(pointCount);
                            for (var i = 0; i < pointCount; i++)
                                points.Add(new VtkPoint { X = (float)tokens.NextDouble(), Y = (float)tokens.NextDouble(), Z = (float)tokens.NextDouble() });
                            model.Points = points;
                            break;
                        case "CELLS":
                        case "POLYGONS":
                            var cellCount = tokens.NextInt();
                            tokens.NextInt();
                            for (var i = 0; i < cellCount; i++)
                            {
                                var cell = new int[tokens.NextInt()];
                                for (var j = 0; j < cell.Length; j++)
                                    cell[j] = tokens.NextInt();
                                // Only triangles are kept.
                                if (cell.Length == 3)
                                    triangles.AddRange(cell);
                            }
                            break;
                        case "CELL_TYPES":
                            var typeCount = tokens.NextInt();
                            for (var i = 0; i < typeCount; i++)
                                tokens.NextInt();
                            break;
                        case "POINT_DATA":
                        case "CELL_DATA":
                            tokens.NextInt();
                            break;
                        case "SCALARS":
                            var name = tokens.Next();
                            tokens.Next();
                            var componentCount = 1;
                            var next = tokens.Next();
                            if (!string.Equals(next, "LOOKUP_TABLE", StringComparison.OrdinalIgnoreCase))
                            {
                                componentCount = int.Parse(next, CultureInfo.InvariantCulture);
                                tokens.Next();
                            }
                            tokens.Next();
                            var scalars = new List<double>(pointCount);
                            for (var i = 0; i < pointCount * componentCount; i++)
                                scalars.Add(tokens.NextDouble());
                            values[name] = scalars;
                            break;
                        default:
                            throw new InvalidDataException("Unsupported VTK section " + keyword + ".");
                    }
                }

                if (model.Points == null)
                    throw new InvalidDataException("The VTK file holds no points.");

                model.Triangles = triangles;
                model.Values = values.Count > 0 ? values : null;
                return model;
            }
        }

        public void Save(string path, VtkModel model)
        {
            if (model == null) throw new ArgumentNullException("model");

            var c = CultureInfo.InvariantCulture;
            using (var writer = new StreamWriter(path))
            {
                writer.WriteLine("# vtk DataFile Version 2.0");
                writer.WriteLine(model.Title);
                writer.WriteLine("ASCII");
                writer.WriteLine("DATASET UNSTRUCTURED_GRID");
                writer.WriteLine("POINTS {0} float", model.Points.Count);
                foreach (var point in model.Points)
                    writer.WriteLine(string.Format(c, "{0} {1} {2}", point.X, point.Y, point.Z));

                var triangleCount = model.Triangles.Count / 3;
                writer.WriteLine("CELLS {0} {1}", triangleCount, 4 * triangleCount);
                for (var i = 0; i < triangleCount; i++)
                    writer.WriteLine("3 {0} {1} {2}", model.Triangles[3 * i], model.Triangles[3 * i + 1], model.Triangles[3 * i + 2]);
                writer.WriteLine("CELL_TYPES {0}", triangleCount);
                for (var i = 0; i < triangleCount; i++)
                    writer.WriteLine(VtkTriangleCellType);

                if (model.Values != null && model.Values.Count > 0)
                {
                    writer.WriteLine("POINT_DATA {0}", model.Points.Count);
                    foreach (var values in model.Values)
                    {
                        writer.WriteLine("SCALARS {0} double 1", values.Key);
                        writer.WriteLine("LOOKUP_TABLE default");
                        foreach (var value in values.Value)
                            writer.WriteLine(value.ToString("R", c));
                    }
                }
            }
        }

        /// <summary>
        /// The words of a text, across lines.
        /// </summary>
        private sealed class Tokens
        {
            private readonly TextReader _reader;
            private readonly Queue<string> _pending = new Queue<string>();

            public Tokens(TextReader reader)
            {
                _reader = reader;
            }

            public string NextOrNull()
            {
                while (_pending.Count == 0)
                {
                    var line = _reader.ReadLine();
                    if (line == null) return null;
                    foreach (var word in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                        _pending.Enqueue(word);
                }
                return _pending.Dequeue();
            }

            public string Next()
            {
                var token = NextOrNull();
                if (token == null) throw new InvalidDataException("The VTK file ends too early.");
                return token;
            }

            public int NextInt()
            {
                return int.Parse(Next(), CultureInfo.InvariantCulture);
            }

            public double NextDouble()
            {
                return double.Parse(Next(), CultureInfo.InvariantCulture);
            }
        }
    }
}
