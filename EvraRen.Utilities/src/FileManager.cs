using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace EvraRen.Utilities
{
    /// <summary>
    /// File and folder operations used across the application.
    /// </summary>
    public static class FileManager
    {
        public static void CreateFolderIfNotExists(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
        }

        public static void DeleteFolderIfExists(string folderPath)
        {
            if (Directory.Exists(folderPath))
                Directory.Delete(folderPath, true);
        }

        /// <summary>
        /// Deletes the files and subfolders of a folder, keeping the folder; throws
        /// DirectoryNotFoundException when it does not exist.
        /// </summary>
        public static void DeleteFolderContent(string folderPath)
        {
            var folder = new DirectoryInfo(folderPath);
            foreach (var file in folder.GetFiles())
                file.Delete();
            foreach (var subfolder in folder.GetDirectories())
                subfolder.Delete(true);
        }

        public static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        public static void MoveFile(string sourcePath, string destinationPath)
        {
            File.Move(sourcePath, destinationPath);
        }

        public static void MoveDirectory(string sourcePath, string destinationPath)
        {
            Directory.Move(sourcePath, destinationPath);
        }

        /// <summary>
        /// The files of a folder with the extension, given without the dot (e.g. "mpr"); none when
        /// the folder does not exist.
        /// </summary>
        public static string[] GetFilesInDirectoryByExtension(string folderPath, string extension)
        {
            if (!Directory.Exists(folderPath))
                return new string[0];

            return Directory.GetFiles(folderPath, "*." + extension.TrimStart('.'));
        }

        /// <summary>
        /// As File.GetCreationTime: a file that does not exist (an example not downloaded) has the
        /// same time, 1601-01-01, for creation and modification.
        /// </summary>
        public static DateTime GetFileCreationTime(string filePath)
        {
            return File.GetCreationTime(filePath);
        }

        public static DateTime GetFileModificationTime(string filePath)
        {
            return File.GetLastWriteTime(filePath);
        }

        /// <summary>
        /// Extracts a zip archive into a folder, replacing files already there.
        /// </summary>
        public static void ExtractFileToDirectory(string archiveFilePath, string destinationFolder)
        {
            using (var archive = ZipFile.OpenRead(archiveFilePath))
            {
                foreach (var entry in archive.Entries)
                {
                    var path = Path.Combine(destinationFolder, entry.FullName);
                    if (entry.FullName.EndsWith("/", StringComparison.Ordinal) || entry.FullName.EndsWith("\\", StringComparison.Ordinal))
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                }
            }
        }

        /// <summary>
        /// Writes a Windows shell link (.lnk) that starts <paramref name="targetPath"/> with the
        /// arguments, in the target's folder, with the icon.
        /// </summary>
        public static void CreateShortcut(string targetPath, string shortcutFilePath, string iconLocation, string arguments)
        {
            const uint hasLinkInfo = 0x02, hasWorkingDir = 0x10, hasArguments = 0x20, hasIconLocation = 0x40, isUnicode = 0x80;

            using (var writer = new BinaryWriter(File.Create(shortcutFilePath)))
            {
                // Shell link header.
                writer.Write(0x4C);
                writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                writer.Write(hasLinkInfo | hasWorkingDir | hasArguments | hasIconLocation | isUnicode);
                writer.Write(0);
                writer.Write(new byte[3 * 8]);
                writer.Write(0);
                writer.Write(0);
                writer.Write(1);
                writer.Write(new byte[2 + 2 + 4 + 4]);

                // Link info: a fixed volume and the target's full path.
                var basePath = Encoding.Default.GetBytes(Path.GetFullPath(targetPath) + "\0");
                const int headerSize = 0x1C, volumeIdSize = 0x11;
                writer.Write(headerSize + volumeIdSize + basePath.Length + 1);
                writer.Write(headerSize);
                writer.Write(1);
                writer.Write(headerSize);
                writer.Write(headerSize + volumeIdSize);
                writer.Write(0);
                writer.Write(headerSize + volumeIdSize + basePath.Length);
                writer.Write(volumeIdSize);
                writer.Write(3);
                writer.Write(0);
                writer.Write(0x10);
                writer.Write((byte)0);
                writer.Write(basePath);
                writer.Write((byte)0);

                // String data, then the terminal block.
                foreach (var text in new[] { Path.GetDirectoryName(Path.GetFullPath(targetPath)), arguments ?? string.Empty, iconLocation ?? string.Empty })
                {
                    writer.Write((ushort)text.Length);
                    writer.Write(Encoding.Unicode.GetBytes(text));
                }
                writer.Write(0);
            }
        }
    }
}
