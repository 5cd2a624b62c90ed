/*
 * Builds an example category tree by scanning a root folder on disk, and answers questions about
 * the examples stored there. The constructor and Refresh rebuild the whole tree. A folder holding
 * version-matching project files becomes a leaf and its subfolders are not scanned; any other
 * folder recurses and keeps only children that contain a project file somewhere below. Other
 * methods work directly on file paths under the root: existence and opened checks, reading the
 * notes RTF, and deleting an example together with folders left empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using EvraRen.Domain.DataTypes;
using EvraRen.Utilities;

namespace EvraRen.ExampleBrowser
{
    public class LocalExampleBrowser
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly AppFilePaths _appFilePaths;
        private readonly int _majorVersion;
        private readonly string _rootFolderPath;

        public LocalExampleBrowser(string rootFolderPath, AppFilePaths appFilePaths, int majorVersion)
        {
            _majorVersion = majorVersion;
            _rootFolderPath = rootFolderPath;
            _appFilePaths = appFilePaths;
            Refresh();
        }

        public ExampleCategory RootExampleCategory { get; private set; }

        /// <summary>
        /// Files take precedence over subfolders, so a folder with a matching project file ignores
        /// its children; with no qualifying children, Subcategories stays null rather than an empty
        /// array.
        /// </summary>
        private ExampleCategory GetCategoryFolderStructure(string exampleRelativePath)
        {
            var category = new ExampleCategory(exampleRelativePath, _majorVersion);
            string folderPath = Path.Combine(_rootFolderPath, exampleRelativePath);
            var contents = GetFolderContent(folderPath);
            contents.FilterProjectFiles(_majorVersion);

            if (contents.Files.Count > 0)
            {
                category.SetProjectFileNames(contents.Files, contents.FilesCTime);
            }
            else
            {
                var subcategories = GetSubcategories(category.RelativePath, contents.Subfolders);
                if (subcategories.Length != 0)
                    category.Subcategories = subcategories;
            }
            return category;
        }

        /// <summary>
        /// A folder that cannot be read for lack of permission yields an empty listing and so drops
        /// out of the tree; other IO errors propagate. Only names are stored, not full paths.
        /// </summary>
        private ExamplesFolder GetFolderContent(string folderPath)
        {
            var content = new ExamplesFolder();
            try
            {
                string[] folders = Directory.GetDirectories(folderPath);
                string[] files = Directory.GetFiles(folderPath);
                foreach (var file in files)
                    content.AddFile(Path.GetFileName(file), FileManager.GetFileCreationTime(file));
                foreach (var folder in folders)
                    content.AddSubfolder(Path.GetFileName(folder));
            }
            catch (UnauthorizedAccessException)
            {
            }

            return content;
        }

        private ExampleCategory[] GetSubcategories(string parentRelativePath, IReadOnlyList<string> folders)
        {
            var subcategories = new List<ExampleCategory>();

            foreach (var item in folders)
            {
                // The parent path is already in backslash form, so 'Basics\' + 'Intro' + '/' gives
                // 'Basics\Intro/', which the ExampleCategory constructor turns into
                // 'Basics\Intro\'.
                string relativePath = parentRelativePath + item + "/";
                ExampleCategory subcategory = GetCategoryFolderStructure(relativePath);
                subcategory.Name = item;
                if (subcategory.HasAnyProjectFile)
                    subcategories.Add(subcategory);
            }
            return subcategories.ToArray();
        }

        public bool IsExampleDownloaded(string relativePath, string projectFileName)
        {
            return File.Exists(GetProjectFilePath(relativePath, projectFileName));
        }

        /// <summary>
        /// Any difference between the file's creation and modification times counts as already
        /// opened.
        /// </summary>
        public bool ExampleAlreadyOpened(string relativePath, string projectFileName)
        {
            string projectFilePath = GetProjectFilePath(relativePath, projectFileName);
            var creationTime = GetFileCreationTime(projectFilePath);
            var modificationTime = GetFileModifiactionTime(projectFilePath);

            return (DateTime.Compare(creationTime, modificationTime) != 0);
        }

        /// <summary>
        /// On IOException this logs a warning and falls back to the current time; other exceptions
        /// propagate.
        /// </summary>
        private static DateTime GetFileCreationTime(string projectFilePath)
        {
            DateTime creationTime;
            try
            {
                creationTime = FileManager.GetFileCreationTime(projectFilePath);
            }
            catch (IOException ex)
            {
                _log.Warn("GetFileCreationTime of " + projectFilePath + " failed. " + ex.Message);
                creationTime = DateTime.Now;
            }
            return creationTime;
        }
        private static DateTime GetFileModifiactionTime(string projectFilePath)
        {
            DateTime creationTime;
            try
            {
                creationTime = FileManager.GetFileModificationTime(projectFilePath);
            }
            catch (IOException ex)
            {
                _log.Warn("GetFileModificationTime of " + projectFilePath + " failed. " + ex.Message);
                creationTime = DateTime.Now;
            }
            return creationTime;
        }

        /// <summary>
        /// An empty relative path resolves to a file directly under the root.
        /// </summary>
        private string GetProjectFilePath(string relativePath, string projectFileName)
        {
            var localRelPath = Path.Combine(_rootFolderPath, relativePath);
            return Path.Combine(localRelPath, projectFileName);
        }

        public string GetRtfDescription(string relativePath, string projectFileNameWithExt)
        {
            var rtfDescription = string.Empty;
            var projectFilePath = GetProjectFilePath(relativePath, projectFileNameWithExt);
            ProjectFilePaths projectFilePaths = new ProjectFilePaths(projectFilePath);
            // A missing notes file gives an empty string.
            if (File.Exists(projectFilePaths.NotesRtfFilePath))
                rtfDescription = File.ReadAllText(projectFilePaths.NotesRtfFilePath);
            return rtfDescription;
        }

        public void Refresh()
        {
            // An empty relative path means the root folder itself; the whole previous tree is
            // replaced.
            RootExampleCategory = GetCategoryFolderStructure("");
        }

        /// <summary>
        /// Returns DateTime.MinValue when the category or file is not in the last scanned tree, for
        /// example a file added after the most recent Refresh.
        /// </summary>
        public DateTime GetExampleCreationTime(string categoryName, string categoryRelPath, string projectfileName)
        {
            var category = RootExampleCategory.FindCategory(categoryName, categoryRelPath);
            if (category != null)
                return category.GetExampleCTime(projectfileName);
            return DateTime.MinValue;
        }

        /// <summary>
        /// Order matters: the project file and its data folder go first, so the image data check
        /// sees no remaining project file and the upward walk can then find the category folder
        /// empty.
        /// </summary>
        public void DeleteExample(string categoryRelPath, string projectFileName)
        {
            var projectFilePath = GetProjectFilePath(categoryRelPath, projectFileName);
            var projectFilePaths = new ProjectFilePaths(projectFilePath);
            FileManager.DeleteFile(projectFilePaths.ProjectFilePath);
            FileManager.DeleteFolderIfExists(projectFilePaths.ProjectDataDirPath);
            DeleteImageDataFolderIfCategoryEmpty(projectFilePaths.ProjectDirPath);
            DeleteCategoryFolderIfEmpty(projectFilePaths.ProjectDirPath);
        }

        private void DeleteCategoryFolderIfEmpty(string folderPath)
        {
            // Stops at the root (exact string match) or at the first folder that still has
            // entries; otherwise each emptied parent is checked in turn.
            if (folderPath == _rootFolderPath)
                return;
            if (!Directory.EnumerateFileSystemEntries(folderPath).Any())
            {
                FileManager.DeleteFolderIfExists(folderPath);

                var parentFolder = Path.GetDirectoryName(folderPath);
                DeleteCategoryFolderIfEmpty(parentFolder);
            }
        }

        /// <summary>
        /// Image data stays while any file with extension mpr remains in the folder.
        /// </summary>
        private void DeleteImageDataFolderIfCategoryEmpty(string folderPath)
        {
            var extension = "mpr";
            var files = FileManager.GetFilesInDirectoryByExtension(folderPath, extension);
            if (files.Length == 0)
            {
                var imageDataFolder = Path.Combine(folderPath, _appFilePaths.ExampleImageDataFolderName);
                FileManager.DeleteFolderIfExists(imageDataFolder);
            }
        }

        /// <summary>
        /// Checks for the archive file directly inside the category folder.
        /// </summary>
        public bool IsImageArchiveDownloaded(string categoryRelPath)
        {
            string categoryPath = Path.Combine(_rootFolderPath, categoryRelPath);
            string imageArchive = Path.Combine(categoryPath, _appFilePaths.ExampleImagesArchiveName);
            return File.Exists(imageArchive);
        }
    }
}
