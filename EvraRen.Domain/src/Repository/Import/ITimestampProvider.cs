/*
 * Contract that returns camera frame info for a frame index.
 */
using EvraRen.Domain.Cameras;

namespace EvraRen.Domain.Repository.Import
{
	public interface ITimestampProvider
	{
		CameraFrameInfo GetCameraFrameInfo(int frameIndex);
	}
}
