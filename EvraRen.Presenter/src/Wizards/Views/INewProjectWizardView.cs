using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Repository.Import;
using EvraRen.Presenter.Base;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Wizards.Views
{
	/// <summary>
	/// Available ways of creating a new EvraRen project.
	/// </summary>
	public enum NewProjectType
	{
		/// <summary>
		/// Live measurement with opened cameras.
		/// </summary>
		RealtimeMeasurement,
		/// <summary>
		/// Live run that records a calibration addendum.
		/// </summary>
		RealtimeCalibration,
		FromExistingImages,
		FromExistingVideos,
		/// <summary>
		/// Starts from a copy of an existing project.
		/// </summary>
		FromExistingProject,
		TestingMachineController
	}

	/// <summary>
	/// Represents the window that guides the user through new project creation.
	/// </summary>
	public interface INewProjectWizardView : IModalDialog
	{
		/// <summary>
		/// Determines the type of the new project.
		/// </summary>
		NewProjectType ProjectType { get; set; }

		/// <summary>
		/// Gets whether live project is selected.
		/// </summary>
		bool IsLiveProject { get; }

		/// <summary>
		/// Gets whether calibration addendum project is selected.
		/// </summary>
		bool IsCalibrationProject { get; }
		/// <summary>
		/// When set, imported images are copied into the project rather than referenced.
		/// </summary>
		bool CopyImportedImages { get; }
		/// <summary>
		/// Brings in sensor data found with the import, when present.
		/// </summary>
		bool ImportSensorDataIfAvailable { get; }

		/// <summary>
		/// Source of frame timestamps for the imported data.
		/// </summary>
		ITimestampProvider TimestampSource { get; }

		/// <summary>
		/// Initializes the wizard with the provided group of opened cameras.
		/// </summary>
		void Initialize(OpenedCameraSet availableCameraSet, NewProjectType type, IHeartBeatProvider beatProvider);

		/// <summary>
		/// Provides the selected actively opened camera configuration set.
		/// </summary>
		SceneSetup GetSelectedCameraConfigs();
    }
}
