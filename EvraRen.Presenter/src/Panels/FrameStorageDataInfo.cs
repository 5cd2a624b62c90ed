/*
 * Holds a frame count and a batch count, settable only within the assembly.
 */
namespace EvraRen.Presenter.Panels
{
	public struct FrameStorageDataInfo
	{
		public int FrameCount { get;  internal set; }

		public int BatchCount { get;  internal set; }
	}
}
