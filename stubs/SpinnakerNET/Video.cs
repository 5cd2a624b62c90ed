// Stand-in for the video recorder of the FLIR Spinnaker .NET SDK (SpinnakerNET.Video), which no
// registry serves: only the members the callers use. The SDK writes its videos with its own
// encoders; none is here, so opening a video of any kind throws SpinnakerException and no video
// file is written.
namespace SpinnakerNET.Video
{
	public class AviOption { public float frameRate = 15; }
	public class MJPGOption { public float frameRate = 15; public int quality = 75; }
	public class H264Option { public float frameRate = 15; public int bitrate = 1000000; public int width; public int height; }

	public class ManagedSpinVideo
	{
		public void SetMaximumFileSize(uint sizeMB)
		{
		}

		public void Open(string fileName, AviOption option) { throw NoEncoder(); }
		public void Open(string fileName, MJPGOption option) { throw NoEncoder(); }
		public void Open(string fileName, H264Option option) { throw NoEncoder(); }

		public void Append(IManagedImage image)
		{
			throw new SpinnakerException("No video is open.");
		}

		public void Close()
		{
		}

		private static SpinnakerException NoEncoder()
		{
			return new SpinnakerException("No video encoder here: the video cannot be written.");
		}
	}
}
