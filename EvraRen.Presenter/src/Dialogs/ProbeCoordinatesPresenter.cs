/*
 * Lets the user edit the named 3D points of a stereo scene's coordinate system and stores them as
 * a CSV file in the scene's folder. Opening the window takes a counted copy of the scene's
 * coordinate system. If the CSV file named by its current id exists, that file is loaded into the
 * view without reporting errors. Closing the window gives the copy a new CSV id, writes the view's
 * points to the matching path and then disposes the copy. Close must therefore follow open. Both
 * loading and saving go through CoordinatePointsLoader3D and report the outcome through
 * MessageReporter.
 */
using System;
using System.IO;
using System.Linq;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Dialogs
{
    public class ProbeCoordinatesPresenter : 
        CameraSingleViewSceneProjectPresenter<IProbeCoordinatesView> {

        /// <summary>
        /// Set in OnWindowOpen and disposed in OnWindowClose; it is only valid while the window is
        /// open.
        /// </summary>
        private CountedRef<CoordinateSystem3D> _coordinateSystem;

        protected ProbeCoordinatesPresenter(
            ApplicationUiServices appServices, IProbeCoordinatesView view)
            : base(appServices, view) {
        }

        protected override void OnWindowOpen() {
            base.OnWindowOpen();
            var stereoScene = _sceneStorage as StereoSceneStorage;
            // A non-stereo scene throws before _coordinateSystem is assigned.
            if (stereoScene == null) {
                throw new NotSupportedException("Probe coordinates dialog can only be used in a stereo scene!");
            }
            _coordinateSystem = stereoScene.CoordinateSystem.Copy();

            string csvFilePath = _sceneStorage.FilePaths.GetCoordinateDataCsvFilePath(_coordinateSystem.Value.CsvCoordinateFileId);
            // A missing file is not an error. An unreadable file is skipped silently because
            // ignoreErrors is true.
            if (File.Exists(csvFilePath)) {
                LoadCoordinateDataFromFile(csvFilePath, true);
            }
        }

        protected override void OnWindowClose() {
            // A fresh id is taken on every close, so the points are written to a new path rather
            // than over the file that was loaded.
            _coordinateSystem.Value.CsvCoordinateFileId = UniqueIdService.Instance.ProjectIdProvider.GetId(ProjectUniqueIdType.CoordinateSystem);
            string csvFilePath = _sceneStorage.FilePaths.GetCoordinateDataCsvFilePath(_coordinateSystem.Value.CsvCoordinateFileId);
            NameCoordinatesPair[] pairs = View.GetCoordinateData();
            SaveCoordinateDataToFile(csvFilePath, pairs);
            _coordinateSystem.Dispose();
            base.OnWindowClose();
        }

        public void LoadCoordinateDataFromFile(string dataFilename, bool ignoreErrors = false) {
            var loader = new CoordinatePointsLoader3D();
            try {
                loader.LoadCsvFile(dataFilename);
            }
            catch (Exception e) {
                if (!ignoreErrors) {
                    MessageReporter.ReportError(PresenterStrings.loadCoordinateDataError, e);
                }
                // After a failed load the view is left unchanged.
                return;
            }

            // Zip pairs names with coordinates by position and stops at the shorter sequence, so 5
            // names and 4 coordinate entries give 4 pairs.
            NameCoordinatesPair[] pairs = loader.PointNames.Zip(
                    loader.PointCoordinatesMm, (name, coords) => new NameCoordinatesPair(name, coords)).ToArray();
                
            View.JoinCoordinateData(pairs);
            MessageReporter.ReportInfoSilent(PresenterStrings.coordSystemDataLoadedFrom + " " + dataFilename, true);
        }

        public void SaveCoordinateDataToFile(string dataFilename, NameCoordinatesPair[] coordinateData) {
            try {
                // The loader class also acts as the writer once its two arrays are set; names and
                // coordinates stay aligned by index.
                var writer = new CoordinatePointsLoader3D {
                    PointNames = coordinateData.Select(item => item.Name).ToArray(),
                    PointCoordinatesMm = coordinateData.Select(item => item.Coordinates).ToArray()
                };

                writer.SaveCsvFile(dataFilename);
                MessageReporter.ReportInfoSilent(PresenterStrings.coordSystemDataSavedTo + " " + dataFilename, true);
            }
            catch (Exception e) {
                MessageReporter.ReportError(PresenterStrings.saveCoordinateDataError, e);
            }
        }
    }
}
