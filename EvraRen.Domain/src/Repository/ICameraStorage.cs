using System.Collections.Generic;
using System.Drawing;
using DigitalImageCorrelation.Primitives;
using log4net;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.GraphData.Factories;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Reports;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository.Export;
using EvraRen.Domain.Repository.Import;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using EvraRen.Utilities.DomainTools;
using EvraRen.Utilities.FuzzyDataSeries;
using EvraRen.Utilities.Threading;

namespace EvraRen.Domain.Repository
{
	/// <summary>
	/// Represents an interface to access data associated with one camera. ComputedImageData are all available
	/// computed data for the camera.
	/// </summary>
	public interface ICameraStorage : IUIParametersStorage
	{
		/// <summary>
		/// One entry per computed frame of this camera, apart from the reference data.
		/// </summary>
		IReadOnlyList<ImageTrackedData> ComputedImageData { get; }

		ReferenceTrackedData ReferenceData { get; }

		/// <summary>
		/// Resolution of this camera's frames in pixels.
		/// </summary>
		Size FrameResolution { get; }
	}
}
