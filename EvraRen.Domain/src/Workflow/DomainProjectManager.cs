/*
 * Keeps at most one open project, held as a ProjectDomainServices instance, and drives its life
 * cycle: create live, create from an import, open, save, copy, export and close. A project file is
 * a zip archive with one XML entry. Saving serializes the storage to a temp file and copies it
 * into that entry; opening extracts the entry to a temp file for the factory. A single listener is
 * notified after a project becomes current and before it stops being current, and cameras are
 * started or stopped around those calls. Creation, opening, copying and closing run under one
 * lock, and importer and frame-storage progress is relayed through LongOperationProgressed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.ProjectInfo;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Import;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Workflow
{
    public class DomainProjectManager : SingleDisposeThreadInstanceObject
    {
        private readonly ProjectDomainServices.Factory _projectServicesFactory;
        /// <summary>
        /// Only one listener is held. RegisterListener replaces it, and null turns notifications
        /// off.
        /// </summary>
        private IDomainProjectLifetimeEventListener _listenerOrNull;
        /// <summary>
        /// The C# lock is re-entrant on the same thread, which CloseProjectIfAny relies on when it
        /// calls CloseProject while already holding it.
        /// </summary>
        private readonly object _thisLock = new object();

        internal DomainProjectManager(ProjectDomainServices.Factory projectServicesFactory)
            : base(ThreadAccessCheckerMode.ThrowIfAccessFromOtherThanLastCreator)
        {
            if (projectServicesFactory == null)
            {
                throw new ArgumentNullException("projectServicesFactory");
            }

            _projectServicesFactory = projectServicesFactory;
        }

        public event EventHandler<IdentifiedProgressEventArgs> LongOperationProgressed;

        /// <summary>
        /// Null when no project is open. The create and open methods throw unless it is null.
        /// CopyProject, CloseProject and SaveProject (outside Viewer licenses) throw when it is
        /// null, while the IfAny variants return instead.
        /// </summary>
        public ProjectDomainServices ProjectDomainServicesOrNull { get; private set; }

        public void RegisterListener(IDomainProjectLifetimeEventListener listenerOrNull)
        {
            _listenerOrNull = listenerOrNull;
        }

        /// <summary>
        ///   Opens a new project with saving already in place.
        /// </summary>
        public void CreateNewProject(string projectFilePath, PresentationSettings presentationSettings,
            ComputationSettings computationSettings, SceneSetup selectedCameras,
            bool isCalibrationProject)
        {
            lock (_thisLock)
            {
                if (ProjectDomainServicesOrNull != null)
                {
                    throw new InvalidOperationException("Project must be closed before create a new project.");
                }

                // Create empty project in the director of app and call save.
                ProjectDomainServicesOrNull = _projectServicesFactory.CreateLive(projectFilePath, presentationSettings, computationSettings,
                        selectedCameras, isCalibrationProject);

                // The project is made current before saving because SaveProject reads
                // ProjectDomainServicesOrNull; the listener call and camera start follow only
                // after the file is written.
                SaveProject();

                // Listeners and live cameras are notified when camera were assigned and the project was fully saved.
                if (_listenerOrNull != null)
                {
                    _listenerOrNull.OnProjectOpened(ProjectDomainServicesOrNull);
                }
                // A new live project starts its cameras every time, while an imported project does
                // not.
                ProjectDomainServicesOrNull.TestManager.StartAllCameras();
            }
        }

        public void CreateImportedProject(string projectFilePath, PresentationSettings presentationSettings,
            ComputationSettings computationSettings, SceneSetup selectedCameras,
            ITimestampProvider timestampProvider,
            bool copyImageFiles, bool importSensorDataIfAvailable)
        {
            lock (_thisLock)
            {
                // Id counters and the name register are reset before the importer builds any
                // objects, so the imported project's ids and names start from a fresh state.
                UniqueIdService.Instance.ProjectIdProvider.ResetUniqueIdTypeCounter();
                UniqueNameRegister.Instance.Reset();

                if (timestampProvider == null)
                {
                    throw new ArgumentNullException("timestampProvider");
                }
                if (ProjectDomainServicesOrNull != null)
                {
                    throw new InvalidOperationException("Project must be closed before creating a new one from an import.");
                }

                var dataImporter = new DataImporter(timestampProvider);
                // The handler is attached only while the factory runs the import, so importer
                // progress reaches LongOperationProgressed during that span.
                dataImporter.ProgressChanged += DataImporter_ProgressChanged;
                ProjectDomainServices projectDomainServices = _projectServicesFactory.CreateImported(projectFilePath, presentationSettings, computationSettings,
                        selectedCameras, dataImporter, importSensorDataIfAvailable);
                dataImporter.ProgressChanged -= DataImporter_ProgressChanged;

                if (copyImageFiles)
                {
                    // When requested, every frame file the imported storage references is copied
                    // into the project directory, with copy progress relayed through the same
                    // handler.
                    IFrameStorage frameStorage = projectDomainServices.ProjectStorage.FrameStorage;
                    var copyImageFullPaths = frameStorage.GetAllFullFramePaths();

                    frameStorage.SavingProgressChanged += DataImporter_ProgressChanged;
                    frameStorage.CopyImageFilesIntoProjectDir(copyImageFullPaths);
                    frameStorage.SavingProgressChanged -= DataImporter_ProgressChanged;
                }

                // The import only becomes the current project after the import and the optional
                // copy complete. An exception before this point leaves no project open.
                ProjectDomainServicesOrNull = projectDomainServices;
                SaveProject();

                // Listeners and live cameras are notified when camera were assigned and the project was fully saved.
                if (_listenerOrNull != null)
                {
                    // No cameras are started here, unlike CreateNewProject and OpenProject.
                    _listenerOrNull.OnProjectOpened(ProjectDomainServicesOrNull);
                }
            }
        }

        public void OpenProject(string projectFilePath, CameraLibrary cameraLibrary)
        {
            lock (_thisLock)
            {
                if (String.IsNullOrWhiteSpace(projectFilePath))
                {
                    throw new ArgumentException("String 'projectFilePath' must not be null, empty or whitespace.", "projectFilePath");
                }
                if (cameraLibrary == null)
                {
                    throw new ArgumentNullException("cameraLibrary");
                }
                if (ProjectDomainServicesOrNull != null)
                {
                    throw new InvalidOperationException("Current project must be closed before loading another project.");
                }

                // Create a temporary XML file from the container file.
                string tempFilePath = Path.GetTempFileName();
                // The container must hold exactly one entry, the XML written by SaveProject; any
                // other count raises IOException. GetTempFileName has already created the file
                // empty, so extraction overwrites it.
                using (ZipArchive zip = ZipFile.OpenRead(projectFilePath))
                {
                    if (zip.Entries.Count != 1)
                    {
                        throw new IOException("Archive is invalid or corrupt!");
                    }
                    zip.Entries[0].ExtractToFile(tempFilePath, true);
                }

                // The factory receives both the container path and the extracted XML path.
                ProjectDomainServicesOrNull = _projectServicesFactory.CreateFromFile(projectFilePath, tempFilePath);

                // Delete the tempfile afterwards.
                File.Delete(tempFilePath);

                if (_listenerOrNull != null)
                {
                    _listenerOrNull.OnProjectOpened(ProjectDomainServicesOrNull);
                }

                // Cameras start only when the loaded project has no data or the live settings say
                // frames are not saved. For example, IsEmpty false with FramesSaved true leaves
                // the cameras stopped.
                var liveTestParameters = SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters;
                if (ProjectDomainServicesOrNull.ProjectStorage.IsEmpty || !liveTestParameters.FramesSaved)
                {
                    ProjectDomainServicesOrNull.TestManager.StartAllCameras();
                }
            }
        }

        /// <summary>
        /// Returns null when no project is open; otherwise it saves and returns the container path.
        /// Under a Viewer license nothing is written, yet the path is still returned.
        /// </summary>
        public string SaveProjectIfAny()
        {
            if (ProjectDomainServicesOrNull == null)
            {
                return null;
            }

            SaveProject();
            return ProjectDomainServicesOrNull.ProjectStorage.FilePaths.ProjectFilePath;
        }

        /// <summary>
        /// Writes the current project as a zip container. The storage is serialized to XML in a
        /// temp file, then copied into a single entry named after the project file with an xml
        /// extension; for example, Run1.prj gets an entry Run1.xml.
        /// </summary>
        public void SaveProject()
        {
            // For Viewer licenses saving does nothing. This check comes before the null check, so
            // the method returns even when no project is open.
            if (RegistrationManager.Instance.CurrentLicense.LicenseDesignation == LicenseDesignation.Viewer)
            {
                return;
            }

            if (ProjectDomainServicesOrNull == null)
            {
                throw new InvalidOperationException("Cannot save current project, none is opened.");
            }

            string finalFilePath = ProjectDomainServicesOrNull.ProjectStorage.FilePaths.ProjectFilePath;
            string tempFilePath = Path.GetTempFileName();
            ObjectSerializer<ProjectStorage>.Serialize(tempFilePath, ProjectDomainServicesOrNull.ProjectStorage, false);

            // FileMode.Create truncates an existing file, so the new archive replaces the previous
            // container content entirely.
            using (var fileStream = new FileStream(finalFilePath, FileMode.Create))
            {
                using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Create))
                {
                    string fileName = Path.GetFileName(finalFilePath);
                    string fileNameNew = Path.ChangeExtension(fileName, "xml");
                    ZipArchiveEntry entry = archive.CreateEntry(fileNameNew);
                    // The XML is copied line by line with WriteLine, so line breaks in the entry
                    // use the writer's newline and a final newline is appended.
                    using (var reader = new StreamReader(tempFilePath))
                    using (var writer = new StreamWriter(entry.Open()))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            writer.WriteLine(line);
                        }
                    }
                }
            }

            // The temp file is removed only after the archive stream has been closed.
            File.Delete(tempFilePath);
        }

        /// <summary>
        /// Turns the open project into a copy at a new path. It saves at the old path, notifies the
        /// listener of closing, reshapes the same storage in place, then saves at the new location
        /// and notifies opening again. The old file keeps its last saved state, and the in-memory
        /// instance continues as the copy.
        /// </summary>
        public void CopyProject(ICopyProjectInfo projectInfo)
        {
            lock (_thisLock)
            {
                if (projectInfo == null)
                {
                    throw new ArgumentNullException("projectInfo");
                }
                if (ProjectDomainServicesOrNull == null)
                {
                    throw new InvalidOperationException("It is not possible to copy a non-existing project.");
                }

                // Save project with old paths.
                ProjectDomainServicesOrNull.TestManager.StopAllCameras();
                SaveProject();

                // Unregister all listeners (including live cameras) and close with old project.
                if (_listenerOrNull != null)
                {
                    _listenerOrNull.OnProjectClosing(ProjectDomainServicesOrNull);
                }
                // The same ProjectDomainServices instance is reused and is detached only while its
                // storage is reshaped. The listener sees closing before the changes and opening
                // after them.
                ProjectDomainServices oldProject = ProjectDomainServicesOrNull;
                ProjectDomainServicesOrNull = null;

                // Despite the variable name, this is the old project's own storage, modified in
                // place.
                ProjectStorage newStorageOrNull = oldProject.ProjectStorage;

                IFrameStorage frameStorage = newStorageOrNull.FrameStorage;
                // Frame paths are captured before paths change and data is reduced, because the
                // indices in projectInfo.FrameIndices refer to the original frame list.
                var copyImageFullPaths = frameStorage.GetAllFullFramePaths();

                // Save the paths of the new project.
                newStorageOrNull.ChangeFilePaths(projectInfo.ProjectFilePath, projectInfo.CopyNotes);
                // With frame indices, ReduceAndClearData keeps the selected frames. Without them,
                // ReInitialize(false) is used instead.
                if (projectInfo.FrameIndices != null)
                {
                    newStorageOrNull.ReduceAndClearData(projectInfo.FrameIndices);
                }
                else
                {
                    newStorageOrNull.ReInitialize(false);
                }

                if (projectInfo.CopyImages)
                {
                    // Each selected index is mapped to the paths captured above. For example,
                    // indices {0, 2} pick entries 0 and 2. Copying runs only if every selected
                    // entry is non-null.
                    IReadOnlyList<string>[] newFamePaths = projectInfo.FrameIndices.Select(id => copyImageFullPaths[id]).ToArray();
                    if (newFamePaths.All(paths => paths != null))
                    {
                        frameStorage.SavingProgressChanged += DataImporter_ProgressChanged;
                        frameStorage.CopyImageFilesIntoProjectDir(newFamePaths);
                        frameStorage.SavingProgressChanged -= DataImporter_ProgressChanged;
                    }
                }

                if (!projectInfo.PreserveBatchIds)
                {
                    // Batch ids are cleared unless the caller asks to preserve them.
                    frameStorage.ClearAllBatchIds();
                }

                // When the calibration flag changes, the reference data of the first camera in
                // every scene is wiped before the new flag is stored.
                if (newStorageOrNull.IsCalibrationProject != projectInfo.IsCalibrationProject)
                {
                    newStorageOrNull.SceneStorages.ForEach(item => item.CameraStorages.First().ReferenceData.RemoveEverything());
                }
                newStorageOrNull.IsCalibrationProject = projectInfo.IsCalibrationProject;

                // Assign the project again, save it and notify everyone that they should be listening to it.
                ProjectDomainServicesOrNull = oldProject;
                SaveProject();
                SaveCameraCalibrations();

                if (_listenerOrNull != null)
                {
                    _listenerOrNull.OnProjectOpened(ProjectDomainServicesOrNull);
                }

                var liveTestParameters = SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters;
                if (ProjectDomainServicesOrNull.ProjectStorage.IsEmpty || !liveTestParameters.FramesSaved)
                {
                    ProjectDomainServicesOrNull.TestManager.StartAllCameras();
                }
            }
        }

        /// <summary>
        /// Exports a copy to exportedProjectPath and returns to the original. It saves at the
        /// original path, then either copies images or reinitializes the storage, switches to the
        /// export path, and saves there with calibrations. It then closes the project and reopens
        /// the original file, so the caller ends up with the original project open.
        /// </summary>
        public void CopyProjectInExamplesFormat(string exportedProjectPath, bool copyImages, string conversionExtension, CameraLibrary cameraLibrary)
        {
            if (cameraLibrary == null)
            {
                throw new ArgumentNullException("cameraLibrary");
            }

            if (ProjectDomainServicesOrNull == null)
            {
                throw new InvalidOperationException("Export of project data from a non-existing project is not possible.");
            }

            // Cameras are stopped before saving and copying. Reopening the original afterwards
            // decides whether they start again.
            ProjectDomainServicesOrNull.TestManager.StopAllCameras();

            // Remember old path of project file
            string originalFile = ProjectDomainServicesOrNull.ProjectStorage.FilePaths.ProjectFilePath;

            // Save old project at its original location and enter copy-mode.
            SaveProject();

            if (copyImages)
            {
                // For example, exporting to D:\out\demo.prj copies images into D:\out\image_data,
                // with D:\out as the second argument and conversionExtension passed through
                // unchanged.
                string path = Path.GetDirectoryName(exportedProjectPath);
                string subDir = Path.Combine(path, "image_data");

                IFrameStorage frameStorage = ProjectDomainServicesOrNull.ProjectStorage.FrameStorage;
                frameStorage.SavingProgressChanged += DataImporter_ProgressChanged;
                frameStorage.CopyImageFilesIntoRemoteDir(subDir, path, conversionExtension);
                frameStorage.SavingProgressChanged -= DataImporter_ProgressChanged;
            }
            else
            {
                // Without image copying the storage is reinitialized before the export save. The
                // original was already saved above, so reopening it restores its data.
                ProjectDomainServicesOrNull.ProjectStorage.ReInitialize(false);
            }

            // The true argument occupies the same position as CopyNotes in CopyProject.
            ProjectDomainServicesOrNull.ProjectStorage.ChangeFilePaths(exportedProjectPath, true);
            SaveProject();
            SaveCameraCalibrations();

            // Close the exported project, which now uses the export file path.
            CloseProject();
            // Open the cached project at the original location.
            OpenProject(originalFile, cameraLibrary);
        }

        /// <summary>
        ///   Closes a project with all relevant processes.
        /// </summary>
        public void CloseProjectIfAny()
        {
            // The null check and the close happen under one lock acquisition; CloseProject takes
            // the same lock again on this thread.
            lock (_thisLock)
            {
                if (ProjectDomainServicesOrNull == null)
                {
                    return;
                }
                CloseProject();
            }
        }

        public void CloseProject()
        {
            lock (_thisLock)
            {
                if (ProjectDomainServicesOrNull == null)
                {
                    throw new InvalidOperationException("Project already closed.");
                }

                // The listener is notified before cameras stop and the services are disposed, so
                // the project is still intact when it is told.
                if (_listenerOrNull != null)
                {
                    _listenerOrNull.OnProjectClosing(ProjectDomainServicesOrNull);
                }

                // Stop cameras and dispose objects which made use of the project.
                ProjectDomainServicesOrNull.TestManager.StopAllCameras();
                ProjectDomainServicesOrNull.Dispose();
                ProjectDomainServicesOrNull = null;

                // The id counters and name register are reset after disposal, so the next project
                // starts with fresh ids and names.
                UniqueIdService.Instance.ProjectIdProvider.ResetUniqueIdTypeCounter();
                UniqueNameRegister.Instance.Reset();
            }
        }

        /// <summary>
        /// Asks every scene to save the calibration for each of its camera indices;
        /// SaveCameraCalibrationIfAny is called for all of them.
        /// </summary>
        private void SaveCameraCalibrations()
        {
            if (ProjectDomainServicesOrNull == null)
            {
                throw new InvalidOperationException("ProjectStorageOrNull cannot be null!");
            }

            foreach (ISceneStorage sceneStorage in ProjectDomainServicesOrNull.ProjectStorage.SceneStorages)
            {
                for (int cameraIndex = 0; cameraIndex < sceneStorage.CameraStorages.Count; cameraIndex++)
                {
                    sceneStorage.SaveCameraCalibrationIfAny(cameraIndex);
                }
            }
        }

        /// <summary>
        /// The sender is forwarded unchanged, so subscribers see the importer or frame storage as
        /// the source of the progress.
        /// </summary>
        private void DataImporter_ProgressChanged(object sender, IdentifiedProgressEventArgs args)
        {
            LongOperationProgressed.SafeInvoke(sender, args);
        }

        /// <summary>
        /// Disposing with an open project closes it, so the listener still receives
        /// OnProjectClosing and the cameras stop.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if (ProjectDomainServicesOrNull != null)
            {
                CloseProject();
            }
        }
    }
}
