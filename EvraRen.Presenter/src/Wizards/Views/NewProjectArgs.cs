using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Repository.Import;

namespace EvraRen.Presenter.Wizards.Views
{
    /// <summary>
    /// Argument/result for the <see cref="NewProjectViewModel"/>.
    /// </summary>
    public class NewProjectArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NewProjectArgs"/> class.
        /// </summary>
        /// <param name="selectedConfigs">Camera configs with which the project should be created.</param>
        /// <param name="timestampSource">The selected timestamp type, or 'none'.</param>
        /// <param name="isLiveProject">Specifies if the new project is a live project (i.e. images are recorded on the own machine.).</param>
        /// <param name="isCalibrationProject">Specifies if the new project is a calibration project.</param>
        /// <param name="copyImportedImages">If set to true the wizard will copy the selected images into the repository.</param>
        /// <param name="importSensorDataIfAvailable"> Specifies whether sensor data that's availabe should be imported, 
        /// if set to false no data will be imported even if the data / image mode is selected</param>
        public NewProjectArgs(SceneSetup selectedConfigs, ITimestampProvider timestampSource, bool isLiveProject, bool isCalibrationProject, bool copyImportedImages, bool importSensorDataIfAvailable)
        {
            // All values are set once here and exposed read-only, so the choices cannot change
            // after the wizard returns them.
            SelectedCameraConfigs = selectedConfigs;
            TimestampSource = timestampSource;
            IsLiveProject = isLiveProject;
            IsCalibrationProject = isCalibrationProject;
            CopyImportedImages = copyImportedImages;
            // Even when true, nothing is imported unless the data or image mode was selected. When
            // false, nothing is imported even in that mode.
            ImportSensorDataIfAvailable = importSensorDataIfAvailable;
        }

        /// <summary>
        /// Gets the camera configs.
        /// </summary>
        public SceneSetup SelectedCameraConfigs { get; private set; }

        /// <summary>
        /// Gets the timestamp source.
        /// </summary>
        public ITimestampProvider TimestampSource { get; private set; }

        /// <summary>
        /// Gets if the new project is a live project (i.e. images are recorded on the own machine.).
        /// </summary>
        public bool IsLiveProject { get; private set; }

        /// <summary>
        /// Gets if the project is a calibration project.
        /// </summary>
        public bool IsCalibrationProject { get; private set; }

        /// <summary>
        /// Gets a value indicating whether if the wizard should copy imported images.
        /// </summary>
        public bool CopyImportedImages { get; private set; }

        /// <summary>
        /// Gets a value indicating whether sensor data should be imported if available, will be set to false if the 
        /// corresponding checkbox is unchecked.
        /// </summary>
        public bool ImportSensorDataIfAvailable{ get; private set; }
    }
}
