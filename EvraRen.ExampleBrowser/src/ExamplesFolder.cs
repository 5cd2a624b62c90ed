/*
 * A folder listing that can be narrowed to the project files of one major version, keeping each
 * file's creation time at the same index as its name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvraRen.Utilities;

namespace EvraRen.ExampleBrowser
{
    internal class ExamplesFolder : WebFolder
    {
        public ExamplesFolder()
        {
        }

        public ExamplesFolder(WebFolder folder)
            : base(folder)
        {
        }

        public void FilterProjectFiles(int majorVersion)
        {
            List<String> filteredFiles = new List<string>();
            List<DateTime> filteredCtimes = new List<DateTime>();
            for(int i = 0; i < Files.Count; i++)
                if (IsProjectFile(Files[i], majorVersion))
                {
                    filteredFiles.Add(Files[i]);
                    filteredCtimes.Add(FilesCTime[i]);
                }
            _files = filteredFiles;
            _filesCTime = filteredCtimes;
        }

        /// <summary>
        /// A file passes when its name ends in "mpr" and its name without extension ends in
        /// _v&lt;major&gt;. With major 3, 'Demo_v3.mpr' passes, while 'Demo_v31.mpr' and
        /// 'Demo_v2.mpr' fail.
        /// </summary>
        private static bool IsProjectFile(string fileName, int majorVersion)
        {
            var isMprFile = fileName.EndsWith("mpr");
            if(!isMprFile)
                return false;
            var fileNameWoutExt = Path.GetFileNameWithoutExtension(fileName);
            var postfix = string.Format("_v{0}", majorVersion);
            var hasValidPostfix = fileNameWoutExt.EndsWith(postfix);
            return hasValidPostfix;
        }
    }
}
