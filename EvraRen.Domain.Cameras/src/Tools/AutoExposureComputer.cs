using System;
using System.Drawing;

namespace EvraRen.Domain.Cameras.Tools
{
  /// <summary>
  /// This simple helper implements average intensity automatic gain.
  /// </summary>
  public class AutoExposureComputer
  {
    // Ideal intensity of 8-bit (256 bins) input image normalised to 130.
    public const double IdealIntensity = 130;
    private const double MinimalTimestampUpdateIntervalSec = 0.5;
    private const double MaxAllowedExposureMs = 1000;

    private readonly double _maxExposureMs;
    private readonly double _minExposureMs;
    private double _lastTimestampSec = Double.MinValue;

    public AutoExposureComputer(double minExposureMs, double maxExposureMs)
    {
      _minExposureMs = minExposureMs;
      // The upper bound is never above 1000 ms, whatever the caller passes.
      _maxExposureMs = Math.Min(maxExposureMs, MaxAllowedExposureMs);
    }

    public double? ComputeNewExposure(double timestampSec, CameraFrameData frameData, Rectangle? aoi, double currentExposureMs)
    {
      // Calls less than 0.5 s after the last accepted timestamp return null and change nothing.
      // The initial MinValue lets the first frame through.
      if (timestampSec < _lastTimestampSec + MinimalTimestampUpdateIntervalSec) {
        return null;
      }

      _lastTimestampSec = timestampSec;

      // The minimum is applied before the maximum, so if min > max the result is max.
      return Math.Min(Math.Max(ComputeNewExposureInternal(frameData, aoi, currentExposureMs), _minExposureMs), _maxExposureMs);
    }

    private static double ComputeNewExposureInternal(CameraFrameData frameData, Rectangle? aoi, double currentExposureMs)
    {
      if (!aoi.HasValue) {
        aoi = new Rectangle(0, 0, frameData.Width, frameData.Height);
      }
      
      var sum = 0.0;
      var count = 0;

      // The AOI is clipped to the frame bounds, so parts outside the image are ignored.
      for (var y = Math.Max(0, aoi.Value.Y); y < Math.Min(aoi.Value.Y + aoi.Value.Height, frameData.Height); y++) {
        // Data is read as one value per pixel, row-major, with a stride of Width.
        var ptr = y * frameData.Width;
        for (var x = Math.Max(0, aoi.Value.X); x < Math.Min(aoi.Value.X + aoi.Value.Width, frameData.Width); x++) {
          sum += frameData.Data[ptr + x];
          count++;
        }
      }

      if (count == 0) {
        return currentExposureMs;
      }

      var avg = sum / count;

      // This branch scales the exposure by 100, for example 5 ms becomes 500 ms, before clamping.
      if (avg < 1) {
        // zero lead to infinity, so that must be completely dark scene. 
        // That should be either result of control error or shutter control failure.
        return currentExposureMs * 100;
      }

      // For example, 10 ms at an average of 65 gives 10 * 130 / 65 = 20 ms.
      return currentExposureMs * IdealIntensity / avg;
    }
  }
}
