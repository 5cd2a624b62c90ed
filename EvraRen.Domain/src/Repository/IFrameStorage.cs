/*
 * Public access to acquired frames per camera: counts, empty states, frame data as disposable
 * lists of counted references, measured data, file paths, dropped-frame count and per-camera info.
 * It also copies, renames and clears stored data, raises events for async save failures and save
 * progress, and lets callers block until the buffer has emptied.
 */
using System;
using System.Collections.Generic;
using Domain.Utilities.CircularBuffer;
using log4net;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Reports;
using EvraRen.Utilities;
using EvraRen.Utilities.Threading;

namespace EvraRen.Domain.Repository
{
	/// <summary>
	/// Provides access to acquired images of each camera.
	/// </summary>
	public interface IFrameStorage
	{
		Int32 NumberOfCameras { get;  }

		Int32 Count { get; }

		Int32 BatchCount { get; }

		Boolean IsEmpty { get; }

		Boolean IsBufferEmpty { get; }

		event EventHandler<FailedEventArgs> FramesSavingFailedAsync;
		
		event EventHandler<IdentifiedProgressEventArgs> SavingProgressChanged;
		
		/// <summary>
		/// The returned list is disposable, so the caller must dispose it to release the counted
		/// frame references.
		/// </summary>
		DisposableIList<CountedRef<CameraFrameData>> GetFrameData(Int32 frameIndex);
		
		/// <summary>
		/// This overload also takes a scene index and returns that scene's frame data for the given
		/// frame.
		/// </summary>
		DisposableIList<CountedRef<CameraFrameData>> GetFrameData(Int32 frameIndex, Int32 sceneIndex);

		MeasuredData GetMeasuredData(Int32 index);

		IReadOnlyList<String> GetFullFramePaths(Int32 index);

		IReadOnlyList<IReadOnlyList<String>> GetAllFullFramePaths();

		Boolean CameraFrameFilesExist(Int32 index);

		IReadOnlyList<Int32> GetCameraFrameIndices(Int32 sceneStorageId);

		Int32 GetNumberOfDroppedFrames();

		DeviceCameraInfo GetCameraInfo(Int32 sceneIndex, Int32 cameraIndex);

		void CopyImageFilesIntoProjectDir(IReadOnlyList<IReadOnlyList<String>> imagePaths);
		
		void CopyImageFilesIntoRemoteDir(String remoteDirPath, String futureProjectDirPath, String conversionExtension);

		void ClearAllBatchIds();

		void RenameRelativePaths(String oldProjectDataDirName);
		
		/// <summary>
		/// Blocks the calling thread until IsBufferEmpty would be true.
		/// </summary>
		void WaitForBufferToEmpty();
	}
}
