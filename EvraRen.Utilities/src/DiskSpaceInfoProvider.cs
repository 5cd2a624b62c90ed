using System;
using System.IO;


namespace EvraRen.Utilities
{
    public class DiskSpaceInfoProvider
    {
        public string DrivePath
        {
            get { return _driveInfo == null ? null : _driveInfo.Name; }
        }


        public void SetDrive(string driveOrFilePath)
        {
            if (!string.IsNullOrWhiteSpace(driveOrFilePath))
            {
                try
                {
                    // Any exception, including a malformed path, leaves no drive set, so
                    // QueryFreeDiskSpaceMB then returns null.
                    _driveInfo = FindReadyDriveInfoByDriveOrFilePath(driveOrFilePath);
                }
                catch
                {
                    /* FindReadyDriveInfoByDriveOrFilePath() may throw, which means that no such name exists, which is handled below (negative path). */
                    _driveInfo = null;
                }
            }
            else
            {
                _driveInfo = null;
            }
        }


        /// <exception cref="ArgumentException">No such drive found.</exception>
        private static DriveInfo FindReadyDriveInfoByDriveOrFilePath(string driveOrFilePath)
        {
            // FileInfo resolves relative paths against the current directory before the root is
            // taken.
            string rootPath = Path.GetPathRoot(new FileInfo(driveOrFilePath).FullName);

            foreach (var candidate in DriveInfo.GetDrives())
            {
                /* none of the drives has such properties that would determine certain ordering, no error/confusion is likely to arise from this loop */
                if (candidate.IsReady && rootPath.StartsWith(candidate.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return candidate;
                }
            }

            throw new ArgumentException("No such drive found.", "driveOrFilePath");
        }


        /// <returns>Null if the drive is not set.</returns>
        public int? QueryFreeDiskSpaceMB()
        {
            // Bytes are divided twice by 1024 with truncation, so 1,572,864,000 bytes gives 1500
            // MB. The result is cast to int.
            if (_driveInfo != null && _driveInfo.IsReady) return (int)(_driveInfo.AvailableFreeSpace / 1024 / 1024);

            return null;
        }


        private DriveInfo _driveInfo;
    }
}
