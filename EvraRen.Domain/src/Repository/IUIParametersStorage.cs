using log4net;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Repository
{
	/// <summary>
	/// Represents an object that manages loading and saving of UI computation parameters.
	/// </summary>
	public interface IUIParametersStorage
	{
		/// <summary>
		/// Parameters that are loaded and saved together with the project.
		/// </summary>
		CameraUIParameters UIParameters { get; set; }
	}
}
