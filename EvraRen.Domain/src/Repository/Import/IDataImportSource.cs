using System;

namespace EvraRen.Domain.Repository.Import
{
	/// <summary>
	/// A source of images in form of paths.
	/// </summary>
	internal interface IDataImportSource : IDisposable
	{
		Int32 FrameCount { get; }

		/// <summary>
		/// Returns the path that follows the given one.
		/// </summary>
		String GetNextFramePath(String path);
	}
}
