using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Utilities;
using System.IO;

namespace EvraRen.Domain.Repository.Export
{
    /// <summary>
    /// Exports any kind of data the project holds to an output file.
    /// </summary>
    public class DataExporter
    {
        /// <summary>
        /// The project storage; access to it is not synchronized.
        /// </summary>
        private readonly ProjectStorage _projectStorage;

        /// <summary>
        /// Creates this instance for the specified project storage.
        /// </summary>
        /// <param name="projectStorage">The project storage.</param>
        /// <exception cref="System.ArgumentNullException">projectStorage</exception>
        public DataExporter(ProjectStorage projectStorage)
        {
            if (projectStorage == null) throw new ArgumentNullException("projectStorage");

            _projectStorage = projectStorage;
        }

        /// <summary>
        /// Exports the graph data to CSV.
        /// </summary>
        /// <param name="selectedSeries">The selected series.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="parameters">The parameters.</param>
        /// <exception cref="System.ArgumentNullException">selectedSeries</exception>
        /// <exception cref="System.ArgumentException">filePath must be specified</exception>
        public void ExportGraphDataToCsv(IReadOnlyList<string> selectedSeries, string filePath, GraphDataCsvExportParameters parameters)
        {
            if (selectedSeries == null) throw new ArgumentNullException("selectedSeries");
            if (String.IsNullOrEmpty(filePath)) throw new ArgumentException("filePath must be specified");

            //
            // Calculate range we will work with
            //
            int firstIndex = parameters.SelectedRangeOnly ? _projectStorage.ReferenceFrameIndexOrNegative : 0;
            // With SelectedRangeOnly the range comes from the reference and end frames, which may
            // be negative when unset; otherwise it spans every stored frame, e.g. 120 frames give
            // 0..119.
            int lastIndex = parameters.SelectedRangeOnly ? _projectStorage.EndFrameIndexOrNegative : _projectStorage.FrameStorage.Count - 1;

            // The reference frame may lie after the end frame, so the bounds are ordered before
            // looping; with 30 and 10 the loop runs 10..30.
            CommonUtilities.SwapIfGreater(ref firstIndex, ref lastIndex);

            if (firstIndex < 0)
                return;

            // Prepare the CSV formatter taking decimal separator into the consideration
            var csvFormatter = new CsvFormatter
            {
                FieldSeparator = parameters.FieldSeparator,
                DecimalSeparator = parameters.DecimalSeparator,
            };

            // This changes a shared decimal separator, and the restore call after the using block
            // is skipped if an export throws.
            csvFormatter.ApplyDecimalSeparator();

            // Get the series indices (faster this way)
            var refData = _projectStorage.GetReferenceGraphData();
            // Series names are resolved to indices once against the reference frame, so each frame
            // lookup is by index rather than by name.
            var seriesIndices = selectedSeries.Select(item => refData.GetGraphDataIndex(applyCompression: true, graphDataName: item)).ToArray();

            // Export each frame
            using (var exporter = new CsvStreamExporter(filePath, csvFormatter))
            {
                // Despite its name, true here means the header is still pending; it is set to
                // false once the header row is out.
                bool headerWritten = true;

                for (int frameIndex = firstIndex; frameIndex <= lastIndex; frameIndex++)
                {
                    var currentFrame = _projectStorage.GetGraphData(frameIndex).GetGraphDataUnitsByIndices(seriesIndices);

                    // Write header, if not written yet.
                    if (headerWritten)
                    {
                        // Measured-data headers always come from frame 0, so every frame is
                        // expected to yield the same measured columns in the same order.
                        var headers1 = _projectStorage.FrameStorage.GetMeasuredData(0).ExtractCsvHeaders();
                        // A series missing in this frame still gets an empty header cell, so the
                        // column count stays equal to the selected series count.
                        var headers2 = currentFrame.Select(item => (item != null) ? item.SeriesName.Trim() : string.Empty);

                        exporter.Export(headers1.Concat(headers2), true);
                        headerWritten = false;
                    }

                    // Write current frame data
                    var values1 = _projectStorage.FrameStorage.GetMeasuredData(frameIndex).ExtractCsvValues();
                    // Missing units become empty cells rather than being dropped, keeping each
                    // value under its header.
                    var values2 = currentFrame.Select(item => item != null ? item.DataValue.ToString() : string.Empty);

                    exporter.Export(values1.Concat(values2), true);
                }
            }

            // Don't forget to restore the original decimal separator!
            csvFormatter.RestoreDecimalSeparator();
        }

        /// <summary>
        /// Exports the area to CSV.
        /// </summary>
        /// <param name="selectedAreaName">Name of the selected area.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="parameters">The parameters.</param>
        /// <exception cref="System.ArgumentNullException">selectedAreaName</exception>
        /// <exception cref="System.ArgumentException">filePath must be specified</exception>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        /// <exception cref="System.InvalidOperationException">Time slice mark is not specified!</exception>
        public void ExportAreaToCsv(string selectedAreaName, string filePath, AreaDataCsvExportParameters parameters)
        {
            if (selectedAreaName == null) throw new ArgumentNullException("selectedAreaName");
            if (String.IsNullOrEmpty(filePath)) throw new ArgumentException("filePath must be specified");

            //
            // Calculate range we will work with
            //
            int firstIndex, lastIndex;

            switch (parameters.SourceType)
            {
                case AreaExportSourceType.EntireRange:
                    firstIndex = 0;
                    lastIndex = _projectStorage.FrameStorage.Count - 1;
                    break;

                case AreaExportSourceType.SelectedRange:
                    firstIndex = _projectStorage.ReferenceFrameIndexOrNegative;
                    lastIndex = _projectStorage.EndFrameIndexOrNegative;
                    break;

                case AreaExportSourceType.MarkedSlice:
                    // A marked slice exports exactly one frame, so without a mark there is no
                    // range to export.
                    if (_projectStorage.TimeSliceMark.HasValue == false) throw new InvalidOperationException("Time slice mark is not specified!");
                    firstIndex = lastIndex = _projectStorage.TimeSliceMark.Value;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The selected range may be given backwards, so the bounds are swapped into ascending
            // order.
            CommonUtilities.SwapIfGreater(ref firstIndex, ref lastIndex);

            if (firstIndex < 0)
                return;

            // Prepare the CSV formatter taking decimal separator into the consideration
            var csvFormatter = new CsvFormatter
            {
                FieldSeparator = parameters.FieldSeparator,
                DecimalSeparator = parameters.DecimalSeparator,
            };

            csvFormatter.ApplyDecimalSeparator();

            // Find the right area type
            foreach (var storage in _projectStorage.SceneStorages)
            {
                // Areas are matched by name against the first camera's reference primitives, and
                // the found index is reused for the computed primitives of every frame.
                var allRefAreas = storage.CameraStorages[0].ReferenceData.AllPrimitives.ToList();
                int refAreaIndex = allRefAreas.FindIndex(item => item.Name == selectedAreaName);

                // Scenes without an area of this name are skipped; every scene that has one writes
                // to the same path, so a later scene overwrites an earlier file.
                if (refAreaIndex == -1)
                    continue;

                // The cast throws if the named area cannot export CSV headers.
                var refArea = (ICsvAreaHeaderExportable)allRefAreas[refAreaIndex];

                // Export all frames requested
                var columnHeaders = _projectStorage.FrameStorage.GetMeasuredData(index: 0).ExtractCsvHeaders().Concat(refArea.ExtractCsvHeaders()).ToArray();

                // Export either to a single CSV or as many CSVs as there are slices
                // Regardless of settings export to a single CSV when a single range is examined
                if (!parameters.OneFilePerSlice || firstIndex == lastIndex)
                {
                    // A single-frame range always goes to one file even when one file per slice is
                    // requested.
                    using (var exporter = new CsvStreamExporter(filePath, csvFormatter))
                    {
                        exporter.Export(columnHeaders, true);

                        for (int frameIndex = firstIndex; frameIndex <= lastIndex; frameIndex++)
                        {
                            // Frames with no computed data are skipped and leave no row.
                            if (storage.ComputedData[frameIndex] == null)
                                continue;

                            var leftHandSide = _projectStorage.FrameStorage.GetMeasuredData(frameIndex).ExtractCsvValues().ToArray();

                            // One area can yield several rows per frame; each row repeats the
                            // frame's measured values on its left.
                            foreach (var rightHandSide in ((ICsvAreaValueExportable)storage.ComputedData[frameIndex].AllPrimitives[refAreaIndex]).ExtractCsvValues())
                            {
                                exporter.Export(leftHandSide.Concat(rightHandSide), true);
                            }
                        }
                    }
                }
                else
                {
                    for (int frameIndex = firstIndex; frameIndex <= lastIndex; frameIndex++)
                    {
                        if (storage.ComputedData[frameIndex] == null)
                            continue;

                        // Frame 7 of "out.csv" becomes "out_0007.csv" in the same folder; indices
                        // from 10000 up get five digits.
                        var path = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + "_" + frameIndex.ToString("0000") + Path.GetExtension(filePath));
                        using (var exporter = new CsvStreamExporter(path, csvFormatter))
                        {
                            exporter.Export(columnHeaders, true);

                            var leftHandSide = _projectStorage.FrameStorage.GetMeasuredData(frameIndex).ExtractCsvValues().ToArray();

                            foreach (var rightHandSide in ((ICsvAreaValueExportable)storage.ComputedData[frameIndex].AllPrimitives[refAreaIndex]).ExtractCsvValues())
                            {
                                exporter.Export(leftHandSide.Concat(rightHandSide), true);
                            }
                        }
                    }
                }
            }

            // Don't forget to restore the original decimal separator!
            csvFormatter.RestoreDecimalSeparator();
        }

        /// <summary>
        /// Exports the area to STL.
        /// </summary>
        /// <param name="selectedAreaName">Name of the selected area.</param>
        /// <param name="frameIndex">Index of the frame.</param>
        /// <param name="filePath">The file path to export.</param>
        /// <param name="parameters">The parameters.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">frameIndex</exception>
        /// <exception cref="System.ArgumentNullException">selectedAreaName</exception>
        /// <exception cref="System.ArgumentException">filePath must be specified</exception>
        public void ExportAreaToStl(string selectedAreaName, int frameIndex, string filePath, AreaDataStlExportParameters parameters)
        {
            // Unlike the CSV exports, the frame index is checked up front because it indexes
            // ComputedData directly.
            if (frameIndex < 0 || frameIndex >= _projectStorage.FrameStorage.Count) throw new ArgumentOutOfRangeException("frameIndex");
            if (selectedAreaName == null) throw new ArgumentNullException("selectedAreaName");
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentException("filePath must be specified");

            // Find the right area type
            foreach (var storage in _projectStorage.SceneStorages)
            {
                var refData = storage.CameraStorages[0].ReferenceData.AllPrimitives.ToList();
                int refAreaIndex = refData.FindIndex(item => item.Name == selectedAreaName);

                if (refAreaIndex == -1)
                    continue;
                
                var triangleIndices = new List<uint>();
                var vertices = new List<Gen3dVector>();
                
                var refGridArea = (ReferencePolygonalArea)refData[refAreaIndex];

                // Without computed data for the frame the mesh is written empty rather than
                // skipped.
                if (storage.ComputedData[frameIndex] != null)
                {
                    var computedGridArea = (ComputedPolygonArea)storage.ComputedData[frameIndex].AllPrimitives[refAreaIndex];

                    ExtractTrianglesAndVertices(triangleIndices, vertices, refGridArea, computedGridArea);
                }

                var parser = new StlParser();
                parser.SetTriangleVerticesAndIndices(refGridArea.Name, vertices, triangleIndices);
                // Each scene holding the area writes to the same file, so the last matching scene
                // wins.
                parser.Write(filePath, parameters.Binary);
            }
        }

        /// <summary>
        /// Exports the area to VTK.
        /// </summary>
        /// <param name="selectedAreaName">Name of the selected area.</param>
        /// <param name="frameIndex">Index of the frame.</param>
        /// <param name="filePath">The file path to export to.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">frameIndex</exception>
        /// <exception cref="System.ArgumentNullException">selectedAreaName</exception>
        /// <exception cref="System.ArgumentException">filePath must be specified</exception>
        public void ExportAreaToVtk(string selectedAreaName, int frameIndex, string filePath)
        {
            if (frameIndex < 0 || frameIndex >= _projectStorage.FrameStorage.Count) throw new ArgumentOutOfRangeException("frameIndex");
            if (selectedAreaName == null) throw new ArgumentNullException("selectedAreaName");
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentException("filePath must be specified");

            // Find the right area type
            foreach (var storage in _projectStorage.SceneStorages)
            {
                var refData = storage.CameraStorages[0].ReferenceData.AllPrimitives.ToList();
                int refAreaIndex = refData.FindIndex(item => item.Name == selectedAreaName);

                if (refAreaIndex == -1)
                    continue;
                
                var triangleIndices = new List<uint>();
                var vertices = new List<Gen3dVector>();
                var refGridArea = (ReferencePolygonalArea)refData[refAreaIndex];

                // Without computed data for the frame an empty VTK model is saved.
                if (storage.ComputedData[frameIndex] != null)
                {
                    var computedGridArea = (ComputedPolygonArea)storage.ComputedData[frameIndex].AllPrimitives[refAreaIndex];

                    ExtractTrianglesAndVertices(triangleIndices, vertices, refGridArea, computedGridArea);
                }

                var parser = new VtkParser();
                // Coordinates are narrowed to float for the VTK points, and indices are converted
                // from uint to int.
                var vtkModel = new VtkModel(vertices.Select(v => new VtkPoint { X = (float)v.X, Y = (float)v.Y, Z = (float)v.Z }).ToList(), selectedAreaName, triangleIndices.Select(i => (int) i).ToList());

                parser.Save(filePath, vtkModel);
            }
        }

        /// <summary>
        /// Appends the triangles and grid vertices of a computed area, keeping only triangles whose
        /// points are valid and, when values exist, carry a value for the displayed data type.
        /// </summary>
        private static void ExtractTrianglesAndVertices(List<uint> triangleIndices, List<Gen3dVector> vertices,
            ReferencePolygonalArea refGridArea, ComputedPolygonArea computedGridArea)
        {
            var validFlags = computedGridArea.GridPoints.Select(item => item.IsValid).ToArray();
            var values = computedGridArea.Values.Get(refGridArea.DisplayedDataType);

            // Fewer than three grid points cannot form a triangle, so both lists stay empty.
            if (validFlags.Length >= 3)
            {
                // With no values only the validity flags decide; otherwise a point counts only
                // when it is valid and has a value. Zip stops at the shorter sequence.
                var flags = values.Length != 0 ? values.Zip(validFlags, (v, flag) => v.HasValue && flag).ToArray() : validFlags;

                triangleIndices.AddRange(computedGridArea.Triangles.FilterTriangles(flags).SelectMany(t => new uint[] { (uint)t.A, (uint)t.B, (uint)t.C }).ToList());
                // All grid points are added, including invalid ones, so triangle indices keep
                // pointing at the same positions as in GridPoints.
                vertices.AddRange(computedGridArea.GridPoints.Select(item => new Gen3dVector(item.X, item.Y, item.Z)).ToList());
            }
        }
    }
}
