/*
 * A tree node for one example folder: a relative path with forward slashes turned into
 * backslashes, a display name, child categories, and two index-aligned lists holding project file
 * names and their creation times. Browsers build trees of these nodes, then search them by name
 * and path, test whether a project file exists somewhere below a node, and look up per-file
 * creation times. The copy constructor copies the lists and rebuilds the whole child tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvraRen.Utilities;

namespace EvraRen.ExampleBrowser
{
    public class ExampleCategory
    {
        private readonly int _versionMajor;
        /// <summary>
        /// Entry i of _projectFileCtimes belongs to _projectFileNames[i]; SetProjectFileNames keeps
        /// both lists the same length.
        /// </summary>
        private readonly List<DateTime> _projectFileCtimes = new List<DateTime>();
        private readonly List<string> _projectFileNames = new List<string>();

        public ExampleCategory(string relativePath, int versionMajor)
        {
            // Stored in backslash form, so 'Basics/Intro/' becomes 'Basics\Intro\'; FindCategory
            // compares paths exactly, so callers must pass this form.
            RelativePath = relativePath.Replace('/', '\\');
            _versionMajor = versionMajor;
        }

        /// <summary>
        /// Deep copy: children are copied recursively, and a null Subcategories stays null.
        /// </summary>
        public ExampleCategory(ExampleCategory source)
        {
            _versionMajor = source._versionMajor;
            _projectFileNames = new List<string>(source._projectFileNames);
            _projectFileCtimes = new List<DateTime>(source._projectFileCtimes);
            RelativePath = source.RelativePath;
            Name = source.Name;
            if (source.Subcategories != null)
            {
                var subcategories = new List<ExampleCategory>();
                source.Subcategories.ForEach(item => subcategories.Add(new ExampleCategory(item)));
                Subcategories = subcategories.ToArray();
            }
        }

        //Properties
        public string RelativePath { get; private set; }
        public string Name { get; internal set; }
        public ExampleCategory[] Subcategories { get; internal set; }
        /// <summary>
        /// True if this node lists a project file or any descendant does; the local browser drops
        /// subcategories for which this is false.
        /// </summary>
        internal bool HasAnyProjectFile
        {
            get
            {
                int subcategoriesLength = (Subcategories != null) ? Subcategories.Length : 0;
                bool cnt = ProjectFileNamesExt.Count > 0;
                if (cnt)
                    return true;
                if (subcategoriesLength > 0)
                {
                    return Subcategories.Any(item => item.HasAnyProjectFile);
                }
                return false;
            }
        }
        public IReadOnlyList<string> ProjectFileNamesExt
        {
            get { return _projectFileNames; }
        }

        //Methods
        internal void SetProjectFileNames(IReadOnlyList<string> filenames, IReadOnlyList<DateTime> ctimes)
        {
            // Counts are checked before either list changes. A later call appends to the existing
            // entries rather than replacing them.
            if (filenames.Count != ctimes.Count)
                throw new ExampleBrowserException("SetProjectFileNames failed due to: filenames.Count != ctimes.Count");

            _projectFileNames.AddRange(filenames);
            _projectFileCtimes.AddRange(ctimes);
        }

        /// <summary>
        /// Names match exactly, and with duplicate names the first child wins.
        /// </summary>
        internal ExampleCategory GetSubcategory(string subcategoryName)
        {
            if (!ContainsSubcategory(subcategoryName))
                throw new ExampleBrowserException("Subcategories do not contain subcategory: " + subcategoryName);


            return Subcategories.First(item => item.Name == subcategoryName);
        }

        /// <summary>
        /// Searches below this node only, so the node itself never matches. It first tries a direct
        /// child matching both name and path, then recurses into each child in order and returns
        /// the first hit. For example, ("Intro", "Basics\Intro\") called on the root finds Intro
        /// under Basics.
        /// </summary>
        internal ExampleCategory FindCategory(string categoryName, string relativeCategoryPath)
        {
            ExampleCategory category = null;
            if (Subcategories != null)
            {
                if (ContainsSubcategory(categoryName))
                {
                    category = GetSubcategory(categoryName);
                    if (!category.RelativePath.Equals(relativeCategoryPath))
                        category = null;
                }

                if (category == null)
                {
                    foreach (var subcategory in Subcategories)
                    {
                        category = subcategory.FindCategory(categoryName, relativeCategoryPath);
                        if (category != null)
                            break;
                    }
                }
            }
            return category;
        }

        /// <summary>
        /// The path comparison ignores case but the file name comparison does not. Both must match
        /// on the same node; otherwise the search continues through the descendants.
        /// </summary>
        internal bool CheckIfExamplePathExists(string relativePath, string selectedExampleFileName)
        {
            bool projectFileExists = false;
            if (ProjectFileNamesExt.Count > 0)
                projectFileExists = ProjectFileNamesExt.Any(item => item.Equals(selectedExampleFileName));

            bool isSameCategory = RelativePath.Equals(relativePath, StringComparison.OrdinalIgnoreCase);
            if (isSameCategory && projectFileExists)
                return true;
            if (Subcategories != null)
                return Subcategories.Any(item => item.CheckIfExamplePathExists(relativePath, selectedExampleFileName));

            return false;
        }

        internal bool ContainsSubcategory(string subcategoryName)
        {
            if (Subcategories == null)
                return false;

            return Subcategories.Any(item => item.Name == subcategoryName);
        }

        /// <summary>
        /// Uses the first exact name match; DateTime.MinValue means not found, which
        /// IsExampleUpToDate treats as up to date.
        /// </summary>
        public DateTime GetExampleCTime(string fileName)
        {
            int index = _projectFileNames.IndexOf(fileName);
            if (index != -1)
            {
                return _projectFileCtimes[index];
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Drops the extension, then removes every '_v&lt;major&gt;' occurrence; with major 3,
        /// 'Demo_v3.mpr' becomes 'Demo'.
        /// </summary>
        public string GetExampleName(int exampleIndex)
        {
            if (exampleIndex < 0 || exampleIndex >= ProjectFileNamesExt.Count)
                throw new ExampleBrowserException("exampleIndex must be in the range of ProjectFileNamesExt");

            string exampleName = ProjectFileNamesExt[exampleIndex];
            string exampleNameWithoutExt = Path.GetFileNameWithoutExtension(exampleName);
            var postfix = string.Format("_v{0}", _versionMajor);
            return exampleNameWithoutExt.Replace(postfix, "");
        }
    }
}
