/*
 * Loads an STL mesh from a file, taking the binary or ASCII path depending on the bytes it finds.
 * It keeps the same mesh in three properties: the face list, a list of distinct vertices, and a
 * flat index list with three entries per face. Read, SetTriangle3dFaces and
 * SetTriangleVerticesAndIndices each replace all three at once, deriving the missing views through
 * the two conversion helpers so the views stay in step. Write serializes only the face list and
 * the name, so faces must be set before it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace EvraRen.Utilities
{
    using System.Linq;

    public sealed class StlParser
    {
        /// <summary>
        /// Without Multiline, $ anchors at the end of the input. Because this pattern is only
        /// applied to the first line, the match runs from "solid" to the end of that line.
        /// </summary>
        static readonly Regex _stlSolidRegex = new Regex("solid(.*?)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        /// <summary>
        /// Singleline lets the lazy match span lines, so each match covers one block from "facet"
        /// to the nearest following "endfacet".
        /// </summary>
        static readonly Regex _stlFacetRegex = new Regex("facet(.*?)endfacet", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        /// <summary>
        /// Multiline makes $ stop at each line end, so each match is one "vertex x y z" line. The
        /// normal pattern below works the same way on the "facet normal" line.
        /// </summary>
        static readonly Regex _stlVertexRegex = new Regex("vertex(.*?)$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        static readonly Regex _stlNormalRegex = new Regex("normal(.*?)$", RegexOptions.IgnoreCase | RegexOptions.Multiline) ;

        public const Triangle3dFace.TriangleFaceDirection DefaultNormalOrientation = Triangle3dFace.TriangleFaceDirection.RightHandRule;

        public string StlTrimmedName { get; private set; }
        public IReadOnlyList<Triangle3dFace> Triangle3dFaces { get; private set; }
        public IReadOnlyList<Gen3dVector> TriangleVertices { get; private set; }
        public IReadOnlyList<uint> TriangleVertexIndices { get; private set; }
        
        /// <summary>
        /// Returns true only when at least one face was produced, so a file with no usable facets
        /// gives false rather than an exception.
        /// </summary>
        public bool Read(string stlFilename)
        {
            // Read the entire file into the byte array
            var fileBytes = File.ReadAllBytes(stlFilename);

            // Build the Triangle3d list
            if (IsByteArrayBinary(fileBytes))
            {
                // The header is read first so that the reader sits at the first face record when
                // ParseBinary starts.
                using (var reader = new BinaryReader(new MemoryStream(fileBytes), Encoding.ASCII))
                {
                    // Parse binary header
                    var header = BinarySTLHeaderSection.FromBinary(reader);

                    // Set STLName
                    StlTrimmedName = GetStlTrimmedNameASCII(header.Header);

                    // Parse new binary file, SFFC-992
                    Triangle3dFaces = ParseBinary(reader, header.TriangleCount);
                }
            }
            else
            {
                // This branch is only reached when every byte is 127 or less, so ASCII decoding
                // maps each byte to one character without loss.
                var stlString = Encoding.ASCII.GetString(fileBytes);

                // Set STLName
                StlTrimmedName = GetStlTrimmedNameASCII(stlString);

                Triangle3dFaces = ParseASCII(stlString);
            }

            // convert to index/vertex buffer format
            var vi = ConvertTrianglesToVerticesAndIndices(Triangle3dFaces);
            // Item1 holds the distinct vertices, and Item2 holds indices into that list, three per
            // face.
            TriangleVertices = vi.Item1;
            TriangleVertexIndices = vi.Item2;

            // Return success
            return Triangle3dFaces.Count > 0 && TriangleVertices.Count > 0 && TriangleVertexIndices.Count > 0;
        }


        /// <summary>
        /// Faces keep the normals they carry; only the vertex and index views are rebuilt from
        /// them.
        /// </summary>
        public void SetTriangle3dFaces(string stlName, IReadOnlyList<Triangle3dFace> faces)
        {
            StlTrimmedName = stlName;
            Triangle3dFaces = faces;
            var vi = ConvertTrianglesToVerticesAndIndices(Triangle3dFaces);
            TriangleVertices = vi.Item1;
            TriangleVertexIndices = vi.Item2;
        }

        /// <summary>
        /// Faces are rebuilt from the indices with normals computed by the right-hand rule, so any
        /// normals the caller had in mind are not kept.
        /// </summary>
        public void SetTriangleVerticesAndIndices(string stlName, IReadOnlyList<Gen3dVector> vertices, IReadOnlyList<uint> indices)
        {
            StlTrimmedName = stlName;
            TriangleVertices = vertices;
            TriangleVertexIndices = indices;
            Triangle3dFaces = ConvertVerticesAndIndicesToTriangles(vertices, indices);
        }

        public void Write(string stlFilename, bool binary)
        {
            if(binary)
            {
                using(var writer = new BinaryWriter(File.Create(stlFilename)))
                {
                    // The binary header is 80 spaces plus the face count, so StlTrimmedName does
                    // not reach binary output.
                    new BinarySTLHeaderSection(new string(' ', 80), (uint)Triangle3dFaces.Count).SaveData(writer);
                    foreach (var stl in Triangle3dFaces)
                        stl.SaveData(writer);                    
                }
            }
            else
            {
                using (var writer = File.CreateText(stlFilename))
                {
                    // The name is written back after "solid ", which is where
                    // GetStlTrimmedNameASCII reads it from on load.
                    writer.WriteLine("solid " + StlTrimmedName);
                    foreach (Triangle3dFace stl in Triangle3dFaces)
                        stl.SaveAsASCII(writer);
                    writer.WriteLine("endsolid " + StlTrimmedName);
                }
            }
        }


        /// <summary>
        /// Any byte above 127 marks the data as binary. A file made only of 7-bit bytes takes the
        /// ASCII path whatever its first word is.
        /// </summary>
        static bool IsByteArrayBinary(byte[] byteArray)
        {
            // Iterate through the bytes looking for any that are greater that 127, so a non-ascii compatible value
            foreach (var t in byteArray)
                if (t > 127)
                    return true;

            // We didn't find any non-ascii compatible values, so return false
            return false;
        }

        /// <summary>
        /// If the string has neither CR nor LF, both positions are -1 and the whole string is
        /// returned.
        /// </summary>
        static string GetFirstLine(string s)
        {
            int first_return = s.IndexOf('\r');
            int first_newline = s.IndexOf('\n');
            CommonUtilities.SwapIfGreater(ref first_return, ref first_newline);
            // Only a positive position cuts the string, so a break at index 0 or an absent one
            // (-1) falls through to the next test.
            if (first_return > 0)
                return s.Substring(0, first_return);

            if (first_newline > 0)
                return s.Substring(0, first_newline);

            return s;
        }


        static Triangle3dFace[] ParseBinary(BinaryReader reader, uint triangleCount )
        {
            var remainingBytes = reader.BaseStream.Length - reader.BaseStream.Position;
            // Capacity is clamped to the remaining byte count, so an oversized count in the header
            // cannot force a huge allocation. For example, a count of 4000000000 with 1000 bytes
            // left gives capacity 1000.
            var triangles = new List<Triangle3dFace>((int)Math.Max(0L, Math.Min((long)triangleCount, remainingBytes)));

            for (uint i = 0; i < triangleCount; ++i)
            {
                triangles.Add(Triangle3dFace.FromBinary(reader));
            }

            return triangles.ToArray();
        }

        static string GetStlTrimmedNameASCII(string stlString)
        {
            // Set StlTrimmedName
            var firstStlString = _stlSolidRegex.Match(GetFirstLine(stlString)).Value;
            // The length check ensures something follows the five letters of "solid". For example,
            // "solid  bracket" becomes "  bracket" after Substring(5) and "bracket" after Trim.
            if (!String.IsNullOrEmpty(firstStlString) && firstStlString.Length > 5)
                return (firstStlString.Substring(5)).Trim();

            // No name is provided in file, return empty string
            return string.Empty;
        }


        static List<Triangle3dFace> ParseASCII(string stlString)
        {
            var triangles = new List<Triangle3dFace>();

            foreach (Match m in _stlFacetRegex.Matches(stlString))
            {
                // Find vertices and normal
                var vertices = _stlVertexRegex.Matches(m.Value);
                // A block without exactly three vertex lines is skipped instead of failing the
                // whole parse.
                if (vertices.Count != 3)
                    continue;

                var vertex1 = Gen3dVector.FromNamedStringOrNull(vertices[0].Value);
                var vertex2 = Gen3dVector.FromNamedStringOrNull(vertices[1].Value);
                var vertex3 = Gen3dVector.FromNamedStringOrNull(vertices[2].Value);

                // If any one of the three vertices does not parse, the facet is dropped.
                if (!(vertex1.HasValue && vertex2.HasValue && vertex3.HasValue))
                    continue;

                var gen3DVector = Gen3dVector.FromNamedStringOrNull(_stlNormalRegex.Match(m.Value).Value);
                // When the normal text does not parse, the normal is computed from the vertex
                // order using the right-hand rule.
                if (gen3DVector != null)
                    triangles.Add(new Triangle3dFace(vertex1.Value, vertex2.Value, vertex3.Value, gen3DVector.Value));
                else
                {
                    // no normal in face. FreeCad for example does this.
                    triangles.Add(new Triangle3dFace(vertex1.Value, vertex2.Value, vertex3.Value, Triangle3dFace.TriangleFaceDirection.RightHandRule));
                }
            }

            return triangles;
        }

        static Tuple<List<Gen3dVector>, List<uint>> ConvertTrianglesToVerticesAndIndices(IReadOnlyCollection<Triangle3dFace> triangleFaces)
        {
            // This is only an initial capacity, and the list grows past it. For example, 100 faces
            // reserve 125 slots.
            var vertices = new List<Gen3dVector>(triangleFaces.Count * 5 / 4);
            // Maps each distinct vertex to its position. Faces (A,B,C) and (B,C,D) give vertices
            // [A,B,C,D] and indices [0,1,2,1,2,3].
            var dictionary = new Dictionary<Gen3dVector, uint>();
            var indices = new List<uint>(3 * triangleFaces.Count);
            foreach (var face in triangleFaces)
            {
                foreach (var vertex in new[] { face.P, face.Q, face.R })
                {
                    uint idx;
                    if (!dictionary.TryGetValue(vertex, out idx))
                    {
                        // The new index is the current count, so indices run densely from 0 in
                        // first-seen order.
                        idx = (uint)vertices.Count;
                        dictionary.Add(vertex, idx);
                        vertices.Add(vertex);
                    }
                    indices.Add(idx);
                }
            }
            return Tuple.Create(vertices, indices);
        }

        static List<Triangle3dFace> ConvertVerticesAndIndicesToTriangles(IReadOnlyList<Gen3dVector> vertices, IReadOnlyList<uint> indices)
        {
            var faces = new List<Triangle3dFace>(indices.Count / 3);
            // Expects the index count to be a multiple of three and every index to be below
            // vertices.Count.
            for (var i = 0; i < indices.Count; i += 3)
            {
                var p = (int)indices[i];
                var q = (int)indices[i + 1];
                var r = (int)indices[i + 2];
                faces.Add(new Triangle3dFace(vertices[p], vertices[q], vertices[r], Triangle3dFace.TriangleFaceDirection.RightHandRule));
            }

            return faces;
        }
    }
}
