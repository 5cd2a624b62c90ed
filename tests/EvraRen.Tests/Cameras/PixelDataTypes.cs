namespace EvraRen.Domain.Cameras
{
    /// <summary>
    /// Bytes per pixel of a frame, as 004's AutoExposureComputerTests size their frames
    /// (CameraFrameData(PixelDataTypes.Gray8, 256) is 256 grey pixels).
    /// </summary>
    internal static class PixelDataTypes
    {
        public const int Gray8 = 1;
    }
}
