/*
 * Loads the computed surface of the first stereo scene that has results at the project's
 * time-slice mark, shows it with a texture from its camera frame, and compares it with a CAD or
 * FEA model imported from STL, VTK or CSV. OnProjectOpened must run first, because it fills
 * _computedModel, _stereoStorage and _currentReferenceGridArea, which every later step reads. A
 * comparison also needs an imported model. Nearest-neighbour correspondences and vertex normals
 * are computed on first use and then cached. Every import, and every change to the imported
 * positions, clears the correspondences so the next comparison matches the points again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows.Views;
using PCL_NET;
using SharedCvTypes;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.Repository;
using EvraRen.Domain.DataTypes;
using EvraRen.Presenter.Properties;
using PCL_NET.Registration;
using PCL_NET.Search;
using EvraRen.Utilities;


namespace EvraRen.Presenter.Windows
{
    public class CadFeaValidationPresenter : MasterViewProjectLifetimeAwarePresenter<ICadFeaValidationToolView>
    {
        /// <summary>
        /// Built from every grid point of the computed stereo grid area, so its position indices
        /// are the grid's own indices. Correspondences and normals are indexed the same way.
        /// </summary>
        private FeaModelData _computedModel;
        private FeaModelData _importedModel;
        /// <summary>
        /// Cached pairs of (computed position index, imported position index). Null means they must
        /// be recomputed.
        /// </summary>
        private Correspondence[] _correspondences;
        private ReferenceGridArea _currentReferenceGridArea;
        /// <summary>
        /// One averaged face normal per computed position, computed once and then reused.
        /// </summary>
        private Point3F[] _normalsOfComputedModel;
        /// <summary>
        /// The scene chosen in GetAndDisplayComputedModel. The Store* methods write the view's
        /// transformation back into it.
        /// </summary>
        private StereoSceneStorage _stereoStorage;
        
        protected CadFeaValidationPresenter(
            ApplicationUiServices appServices, 
            ICadFeaValidationToolView view)
            :base(appServices, view)
        {
        }

        /// <summary>
        /// The colour scheme is set before the model is handed to the view.
        /// </summary>
        protected override void OnProjectOpened()
        {
            SetColorScheme();
            GetAndDisplayComputedModel();
        }

        protected override void OnProjectClosing()
        {
        }

        private void SetColorScheme()
        {
            // LevelCount and HueRange come from the presentation settings. The fixed 0.5 is passed
            // to the helper as it stands.
            var colorParams = SettingsLocator.Instance.GetSettings<PresentationSettings>().ColorScaleParameters;

            var colorScheme = CommonUtils.GetSimpleColorScheme(
                colorParams.LevelCount,
                0.5,
                colorParams.HueRange);

            _masterView.SetColorScheme(colorScheme);
        }

        private void GetAndDisplayComputedModel()
        {
            // Everything below reads data at this index, so a project without a mark cannot be
            // shown.
            if (ProjectStorageOrNull.TimeSliceMark == null)
                throw new InvalidOperationException("Time slice mark is not specified!");
            var dataIndex = ProjectStorageOrNull.TimeSliceMark.Value;
            // The position of the chosen storage in SceneStorages is kept, because frame data is
            // fetched by that index. First throws if no stereo storage has a grid area at the
            // mark.
            var stereoStorageWithIndex = ProjectStorageOrNull
                .SceneStorages.Select((item, id) => new {Storage = item, Index = id})
                .First(item => item.Storage is StereoSceneStorage && ((SceneStorage)item.Storage).ComputedData[dataIndex].GetGridArea() != null);

            _stereoStorage = (StereoSceneStorage)stereoStorageWithIndex.Storage;
            // The reference grid area of the first camera decides which data type is shown and
            // supplies the name used in the value descriptions.
            _currentReferenceGridArea = _stereoStorage.CameraStorages[0].ReferenceData.GetGridArea();

            var computedStereoGridArea = _stereoStorage.ComputedData[dataIndex].GetGridArea();
            // The mono grid of the first camera gives the image coordinates used as texture
            // coordinates. They are read by the same vertex index as the stereo grid.
            var computedMonoGridArea = _stereoStorage.CameraStorages[0].ComputedImageData[dataIndex].GetGridArea();
            
            var transformationSettings = _stereoStorage.TransformationSettings;
            // The view starts from the transformation stored with the scene, so an alignment saved
            // earlier is restored.
            _masterView.InitTransformationParams(
                transformationSettings.Translation, 
                transformationSettings.Rotation,
                transformationSettings.Flipped);
            
            var values = computedStereoGridArea.Values
                .Get(_currentReferenceGridArea.DisplayedDataType);

            // Flattens the triangles into three indices each, so triangle k uses entries 3k to
            // 3k+2. Example: (0,1,2) and (2,1,3) give [0,1,2,2,1,3]. The normal computation walks
            // the list in steps of 3.
            var indices = computedStereoGridArea.Triangles
                .SelectMany(t => new[] {t.A, t.B, t.C})
                .ToList();
            // The vertices FeaModelData keeps: those of triangles whose three vertices have a
            // valid 3D position and a value.
            Func<int, bool> isKept = i => computedStereoGridArea.GridPoints[i].IsValid && values[i] != null;
            var keptVertices = new HashSet<int>(computedStereoGridArea.Triangles
                .Where(t => isKept(t.A) && isKept(t.B) && isKept(t.C))
                .SelectMany(t => new[] {t.A, t.B, t.C}));

            _computedModel = new FeaModelData(computedStereoGridArea.GridPoints, indices, values)
            {
                ValueDescription = $"{_currentReferenceGridArea.Name}: {_currentReferenceGridArea.DisplayedDataDescription}"
            };

            // The frame collection is disposed once the view has the polygon and the frame.
            using (var frames = ProjectStorageOrNull.FrameStorage.GetFrameData(dataIndex, stereoStorageWithIndex.Index))
            {
                // Takes the first frame for this storage and time slice, which may be null.
                var frame = frames.First().GetValueOrNull();
                // Texture coordinates are taken only for the vertices FeaModelData keeps, in the
                // same order, so they line up with the vertices the view draws. They are normalised
                // to 0..1 by image size. Example: x=320 on a 640 px wide frame gives u=0.5. Without
                // a frame every coordinate is (0,0).
                var texturePointsNormalized = computedMonoGridArea.GridPoints
                    .Where((item, id) => keptVertices.Contains(id))
                    .Select(item => frame == null
                        ? new PointF()
                        : new PointF((float)(item.X / frame.Width), (float)(item.Y / frame.Height)))
                    .ToArray();

                // The three arguments must stay aligned: texture point n belongs to the n-th kept
                // vertex of _computedModel.
                _masterView.SetComputedPolygon(_computedModel, frame, texturePointsNormalized);
            }
        }

        private void ComputeCorrespondencesIfNecessary()
        {
            // Import and UpdateImportedModelPositions set this to null. Otherwise the earlier
            // matching is reused.
            if (_correspondences != null)
                return;

            // The search cloud holds only the valid positions, so the indices PCL returns count
            // valid points only.
            var points = _computedModel.Positions.PruneToPoint3F().ToArray();
            // indices[j] is the original index of the j-th valid position. Example: if positions
            // 0, 2 and 3 are valid, indices is [0,2,3]. This matches only if PruneToPoint3F keeps
            // exactly the valid positions, in order.
            var indices = new int[points.Length];
            for (int i = 0, j = 0; i < _computedModel.Positions.Length; i++)
                if (_computedModel.Positions[i].IsValid)
                    indices[j++] = i;

            var cloudSource = new PointCloud_PointXYZ(points);
            var searchSource = new KdTree_PointXYZ();
            searchSource.SetInputCloud(cloudSource);

            // All imported positions are used, so IndexMatch indexes _importedModel.Positions
            // directly.
            var cloudTarget = new PointCloud_PointXYZ(_importedModel.Positions.ToArrayOfPoint3F());
            var searchTarget = new KdTree_PointXYZ();
            searchTarget.SetInputCloud(cloudTarget);

            // PCL correspondence estimation pairs source points (the computed model) with their
            // nearest target points (the imported model), using the kd-trees to search.
            var estimation = new CorrespondenceEstimation_PointXYZ();
            estimation.SetInputSource(cloudSource);
            estimation.SetInputTarget(cloudTarget);
            estimation.SetSearchMethodSource(searchSource);
            estimation.SetSearchMethodTarget(searchTarget);
            _correspondences = estimation.DetermineCorrespondences();
            // Maps each IndexQuery from the pruned cloud back to the original position index. The
            // changed item is written back into the array.
            for (var i = 0; i < _correspondences.Length; i++)
            {
                var item = _correspondences[i];
                item.IndexQuery = indices[item.IndexQuery];
                _correspondences[i] = item;
            }
        }

        private void ComputeNormalsOfComputedModelIfNecessary()
        {
            if (_normalsOfComputedModel != null)
                return;

            var points = _computedModel.Positions;
            // Holds the running sum of unit face normals for each position. The array below counts
            // the faces added to each one.
            var normals = Enumerable.Repeat(new DoublePoint(0d, 0d, 0d), points.Length).ToArray();
            var numberOfFacesToComputeVertexNormal = new int[points.Length];
            for (var i = 0; i < _computedModel.Indices.Length; i += 3)
            {
                var iA = (int) _computedModel.Indices[i];
                var iB = (int) _computedModel.Indices[i + 1];
                var iC = (int) _computedModel.Indices[i + 2];

                // The cross product AB × AC gives the face normal. Its direction depends on the
                // triangle's winding order, and that direction sets the sign of the geometry
                // comparison.
                var vector = points[iB] - points[iA];
                vector = vector.Cross(points[iC] - points[iA]);
                var norm = vector.GetNormalized();
                foreach (var id in new[] { iA, iB, iC })
                {
                    normals[id] += norm;
                    numberOfFacesToComputeVertexNormal[id]++;
                }
            }

            _normalsOfComputedModel = new Point3F[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                // Divides the sum by the face count without normalising again. Example: faces with
                // normals (0,0,1) and (0,1,0) give (0,0.5,0.5).
                _normalsOfComputedModel[i] = (normals[i] / numberOfFacesToComputeVertexNormal[i]).ToPoint3F();
            }
        }

        /// <summary>
        /// Returns true for any non-trial licence. A trial licence gets a warning and false.
        /// </summary>
        public bool CheckNonTrialLicense()
        {
            if (RegistrationManager.Instance.CurrentLicense.LicenseDesignation != LicenseDesignation.Trial)
            {
                return true;
            }

            MessageReporter.ReportWarning(PresenterStrings.unavailableInTrialWarning, true);
            return false;
        }

        public void StoreTranslation(DoublePoint translation)
        {
            // TransformationSettings is replaced with the changed value it returns. Flip and
            // ChangeRotation follow the same pattern below.
            _stereoStorage.TransformationSettings = _stereoStorage.TransformationSettings.ChangeTranslation(translation);
        }

        public void StoreRotation(DoublePoint rotation)
        {
            _stereoStorage.TransformationSettings = _stereoStorage.TransformationSettings.ChangeRotation(rotation);
        }

        public void StoreFlip(bool flipped)
        {
            _stereoStorage.TransformationSettings = _stereoStorage.TransformationSettings.Flip(flipped);
        }

        /// <summary>
        /// If the file cannot be read, the previous imported model and its correspondences stay as
        /// they were.
        /// </summary>
        public void ImportStlModel(string filePath)
        {
            MessageReporter.RunBlockingWithReporting(
                () =>
                {
                    var parser = new StlParser();
                    if (!parser.Read(filePath))
                    {
                        MessageReporter.ReportWarning(PresenterStrings.cadFeaImportFailedWarning, true);
                        return;
                    }
                    // A new model invalidates the old matching, so the cached correspondences are
                    // cleared before the view shows it.
                    _importedModel = new FeaModelData(parser);
                    _correspondences = null;
                    _masterView.SetImportedPolygon(_importedModel);
                });
        }

        public void ImportVtkModel(string path)
        {
            MessageReporter.RunBlockingWithReporting(
                () =>
                {
                    // Any exception from parsing or building the model ends in the import warning.
                    // Assignments that ran before the exception stay in place.
                    try
                    {
                        var parser = new VtkParser();
                        var model = parser.Parse(path);
                        _importedModel = new FeaModelData(model);
                        _correspondences = null;
                        _masterView.SetImportedPolygon(_importedModel);
                    }
                    catch (Exception)
                    {
                        MessageReporter.ReportWarning(PresenterStrings.cadFeaImportFailedWarning, true);
                    }
                });
        }

        /// <summary>
        /// positionColumnStartIndex is the X column, and Y and Z follow it. A negative
        /// valueColumnIndex imports positions only, with no values.
        /// </summary>
        public void ImportCsvFile(string filePath, int positionColumnStartIndex, int valueColumnIndex = -1)
        {
            MessageReporter.RunBlockingWithReporting(
                () =>
                {
                    var points = new List<DoublePoint>();
                    var values = new List<double>();
                    string valueColumnName = null;
                    using (var importer = new CsvStreamStringImporter(filePath, new CsvFormatter()))
                    {
                        // The first line is always read as a header, even when no value column is
                        // asked for. When there is one, its header cell becomes the value name.
                        var line = importer.ParseLineTrimmed();
                        if (valueColumnIndex >= 0)
                        {
                            if (line == null || valueColumnIndex >= line.Length)
                            {
                                MessageReporter.ReportWarning(PresenterStrings.cadFeaImportFailedWarning, true);
                                return;
                            }

                            valueColumnName = line[valueColumnIndex];
                        }
                        while ((line = importer.ParseLineTrimmed()) != null)
                        {
                            // One short row stops the whole import. Example: with
                            // positionColumnStartIndex 1, every row needs at least 4 cells.
                            if (positionColumnStartIndex + 2 >= line.Length || (valueColumnIndex >= 0 && valueColumnIndex >= line.Length))
                            {
                                MessageReporter.ReportWarning(PresenterStrings.cadFeaImportFailedWarning, true);
                                return;
                            }
                            var x = line[positionColumnStartIndex].ConvertToNullable<double>();
                            var y = line[positionColumnStartIndex + 1].ConvertToNullable<double>();
                            var z = line[positionColumnStartIndex + 2].ConvertToNullable<double>();
                            // Rows with a non-numeric coordinate or value are skipped without a
                            // warning. A value is added only when its point is added too, so
                            // values and points stay aligned.
                            if (x != null && y != null && z != null)
                            {
                                if (valueColumnIndex >= 0)
                                {
                                    var value = line[valueColumnIndex].ConvertToNullable<double>();
                                    if (value == null)
                                        continue;
                                    values.Add(value.Value);
                                }
                                points.Add(new DoublePoint(x, y, z));
                            }
                        }
                    }

                    // Fewer than three usable points counts as a failed import, and the previous
                    // model is kept.
                    if (points.Count < 3)
                    {
                        MessageReporter.ReportWarning(PresenterStrings.cadFeaImportFailedWarning, true);
                        return;
                    }

                    // Without a value column, valueColumnName is null, so the description ends
                    // after the colon.
                    _importedModel = new FeaModelData(points.ToArray(), valueColumnIndex >= 0 ? values.ToArray() : null)
                    {
                        ValueDescription = $"{Path.GetFileName(filePath)}: {valueColumnName}"
                    };
                    _masterView.SetImportedPolygon(_importedModel);

                    _correspondences = null;
                });
        }

        /// <summary>
        /// For each matched computed position, the value is the imported-minus-computed offset
        /// projected onto that position's averaged normal. Example: offset (0,0,2) and normal
        /// (0,0,1) give 2. Positions without a match keep 0.
        /// </summary>
        public void ComputeGeometryComparison()
        {
            ComputeCorrespondencesIfNecessary();
            ComputeNormalsOfComputedModelIfNecessary();
            
            // Sized to the computed values so each position index has a slot.
            var values = new double[_computedModel.Values.Length];
            foreach (var c in _correspondences)
            {
                var computedIndex = c.IndexQuery;
                var importedIndex = c.IndexMatch;

                var computedPoint = _computedModel.Positions[computedIndex];
                var importedPoint = _importedModel.Positions[importedIndex];

                var displacement = importedPoint - computedPoint;
                var shortLongRectNormal = _normalsOfComputedModel[computedIndex];
                values[computedIndex] = 
                     displacement.X * shortLongRectNormal.X
                     + displacement.Y * shortLongRectNormal.Y
                     + displacement.Z * shortLongRectNormal.Z;

            }
            // The validity mask from IsValid is passed along with the indices and values.
            _masterView.UpdateValues(
                _computedModel.Positions.Select(item => item.IsValid).ToArray(),
                _computedModel.Indices, 
                values,
                _currentReferenceGridArea.Name + ": " + PresenterStrings.displacementAlongNormalMmStr,
                true);
        }

        /// <summary>
        /// Shows computed minus imported value at each matched pair. Example: 5.0 against 3.5 gives
        /// 1.5. Unmatched positions stay 0.
        /// </summary>
        public void ComputeValueComparison()
        {
            ComputeCorrespondencesIfNecessary();

            var values = new double[_computedModel.Values.Length];
            foreach (var c in _correspondences)
            {
                var computedIndex = c.IndexQuery;
                var importedIndex = c.IndexMatch;
                values[computedIndex] = _computedModel.Values[computedIndex] - _importedModel.Values[importedIndex];
            }
            _masterView.UpdateValues(
                _computedModel.Positions.Select(item => item.IsValid).ToArray(),
                _computedModel.Indices,
                values,
                _computedModel.ValueDescription + " (" + PresenterStrings.differenceStr + ")",
                true);
        }

        /// <summary>
        /// Shows the model's own values and description again, with false as the last argument
        /// where the comparisons pass true.
        /// </summary>
        public void RestoreValues()
        {
            _masterView.UpdateValues(
                _computedModel.Positions.Select(item => item.IsValid).ToArray(),
                _computedModel.Indices,
                _computedModel.Values,
                _computedModel.ValueDescription,
                false);
        }

        /// <summary>
        /// Positions moved in the view make the old nearest-neighbour pairs stale, so they are
        /// cleared.
        /// </summary>
        public void UpdateImportedModelPositions(DoublePoint[] positions)
        {
            _importedModel.UpdatePositions(positions);
            _correspondences = null;
        }

        /// <summary>
        /// Writes one row per computed position: its index, X, Y and Z, and values[i]. Invalid
        /// positions get null coordinates. values must have at least as many entries as there are
        /// positions.
        /// </summary>
        public void ExportComparison(string filePath, double?[] values, string valueDescription)
        {
            MessageReporter.RunBlockingWithReporting(
                () =>
                {
                    try
                    {
                        using (var stream = new CsvStreamExporter(filePath, new CsvFormatter()))
                        {
                            string[] header = { "#", "X [mm]", "Y [mm]", "Z [mm]", valueDescription };
                            stream.Export(header);
                            for (var i = 0; i < _computedModel.Positions.Length; i++)
                            {
                                var p = _computedModel.Positions[i];
                                // The array is double? throughout, so the row index i is also
                                // written as a nullable double.
                                var line = new[]{ 
                                    i,
                                    p.IsValid ? p.X : (double?)null,
                                    p.IsValid ? p.Y : (double?)null,
                                    p.IsValid ? p.Z : (double?)null,
                                    values[i] };
                                stream.Export(line);
                            }
                        }
                        MessageReporter.ReportInfo(Base.Properties.PresenterBaseStrings.dataExportedInfo, true);
                    }
                    catch (System.Exception ex)
                    {
                        // An export failure is reported as an error with the exception, not
                        // rethrown.
                        MessageReporter.ReportError(Base.Properties.PresenterBaseStrings.failedToExportError, ex);
                    }
                },
                Base.Properties.PresenterBaseStrings.dataExportingInfo);
        }
    }
}
