using System;
using System.Collections.Generic;

namespace EvraRen.Utilities
{
    /// <summary>
    /// The content of one folder of a web server: its files with their times (two parallel lists)
    /// and the names of its subfolders.
    /// </summary>
    public class WebFolder
    {
        protected List<string> _files = new List<string>();
        protected List<DateTime> _filesCTime = new List<DateTime>();
        private readonly List<string> _subfolders = new List<string>();

        public WebFolder()
        {
        }

        public WebFolder(WebFolder folder)
        {
            _files = new List<string>(folder._files);
            _filesCTime = new List<DateTime>(folder._filesCTime);
            _subfolders = new List<string>(folder._subfolders);
        }

        public IReadOnlyList<string> Files => _files;

        /// <summary>
        /// The time of each file, at the same index as in <see cref="Files"/>.
        /// </summary>
        public IReadOnlyList<DateTime> FilesCTime => _filesCTime;

        public IReadOnlyList<string> Subfolders => _subfolders;

        public void AddFile(string name, DateTime ctime)
        {
            _files.Add(name);
            _filesCTime.Add(ctime);
        }

        public void AddSubfolder(string name)
        {
            _subfolders.Add(name);
        }
    }
}
