using System;
using System.IO;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Clears the Hidden attribute of a file while it is read or written, and sets it again on
    /// Dispose (on a file that did not exist before too).
    /// </summary>
    public sealed class HiddenFileReadWriteEnabler : IDisposable
    {
        private readonly string _filePath;

        public HiddenFileReadWriteEnabler(string filePath)
        {
            _filePath = filePath;
            if (File.Exists(filePath))
                File.SetAttributes(filePath, File.GetAttributes(filePath) & ~FileAttributes.Hidden);
        }

        public void Dispose()
        {
            if (File.Exists(_filePath))
                File.SetAttributes(_filePath, File.GetAttributes(_filePath) | FileAttributes.Hidden);
        }
    }
}
