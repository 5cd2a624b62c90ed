/*
 * Wraps a video reader as an import source that writes out frames one at a time. Each
 * GetNextFramePath call reads the next frame into a buffer, saves it to the given path and returns
 * that path, or null when no frame was read. Dispose releases the reader.
 */
using System;
using ManagedIO;
using EvraRen.Domain.Cameras;

namespace EvraRen.Domain.Repository.Import
{
    class VideoImportSource : IDataImportSource, IDisposable
    {
        private readonly SimpleVideoReader _videoReader;

        public VideoImportSource(string videoFileName)
        {
            _videoReader = new SimpleVideoReader(videoFileName);
        }

        public int FrameCount
        {
            get { return _videoReader.FrameCount; }
        }

        public void Dispose()
        {
            _videoReader.Dispose();
        }
        
        public string GetNextFramePath(string path)
        {
            if (String.IsNullOrWhiteSpace(path))
            {
                // Empty or whitespace-only paths also raise ArgumentNullException, not just null.
                throw new ArgumentNullException("path");
            }
            bool read;
            // The buffer is sized from the reader's dimensions and disposed at the end of each
            // call, so a new one is made for every frame.
            using (var frameData = new CameraFrameData(_videoReader.Width, _videoReader.Height))
            {
                int frameIndex;
                DateTime timestamp;
                read = _videoReader.GetNextFrame(frameData.Data, out frameIndex, out timestamp);
                if (read)
                {
                    frameData.SaveImageData(path);
                }
            }
            // A null return tells the caller that no frame was read and nothing was saved to path.
            return read ? path : null;
        }
    }
}
