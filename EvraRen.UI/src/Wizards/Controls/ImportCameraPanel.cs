namespace EvraRen.UI.Wizards.Controls
{
	using System;
	using System.Linq;
	using System.Windows.Forms;
	using Base.Services;
	using Domain.DataTypes;
	using Presenter.Wizards.Views;
	using Properties;
	using Utilities;
    using UI.Base.Properties;

    public partial class ImportCameraPanel : UserControl
    {
        private string _inputFiles;
        private NewProjectType _projectType = NewProjectType.FromExistingImages;

        public ImportCameraPanel()
        {
            InitializeComponent();
            RegisterUIEvents();
        }

        internal event EventHandler<NewCameraImportedEventArgs> NewCameraImported;

        /// <summary>
        /// Determines whether the source images should be copied into the new project.
        /// This property is not relevant when using existing project file or video as source.
        /// </summary>
        public bool CopyImageFiles { get { return _copyImagesChb.Checked; } }

        /// <summary>
        /// Sets the project type, currently three options are supported
        /// Project From Image Sequence
        /// Project From Video
        /// Project From Existing EvraRen Project
        /// </summary>
        /// <param name="projectType"></param>
        public void SetProjectType(NewProjectType projectType)
        {
            _projectType = projectType;
            // Video imports always copy images, so the box is forced on and locked. Any other type
            // unchecks it and leaves it editable.
            bool copyImages = _projectType == NewProjectType.FromExistingVideos;
            _copyImagesChb.Checked = copyImages;
            _copyImagesChb.Enabled = !copyImages;
        }

        private void RegisterUIEvents()
        {
            _browseImportedData.Click += BrowseImportedData_Click;
        }

        private void BrowseImportedData_Click(object sender, EventArgs e)
        {
            if (_projectType == NewProjectType.FromExistingImages)
            {
                _inputFiles = BrowseImageFiles();
            }
            else if (_projectType == NewProjectType.FromExistingVideos)
            {
                _inputFiles = BrowseVideoFile();
            }
            else if (_projectType == NewProjectType.FromExistingProject)
            {
                _inputFiles = BrowseMercuryProject();
            }
            else
            {
				// Any project type not handled above is rejected rather than silently ignored.
				throw new NotSupportedException("Only project from existing file(s) are supported.");
            }

			// An empty string means the dialog was cancelled, so no camera event is raised.
			if (!String.IsNullOrEmpty(_inputFiles))
			{
			    AddNewCamera();
			}
        }

		private string BrowseMercuryProject()
		{
			if (_inputMercuryProject.ShowDialog() == DialogResult.OK)
			{
				return _inputMercuryProject.FileName;
			}

			return String.Empty;
		}

		private string BrowseVideoFile()
		{
			if (_inputVideoFileDialog.ShowDialog() == DialogResult.OK)
			{
				return _inputVideoFileDialog.FileName;
			}

			return String.Empty;
		}

        private string BrowseImageFiles()
		{
			if (_inputImageFilesDialog.ShowDialog() == DialogResult.OK)
			{
				return ConvertFilesArrayToSingleString(_inputImageFilesDialog.FileNames);
			}

			return String.Empty;
		}

		private string ConvertFilesArrayToSingleString(string[] files)
		{
			return String.Join(Environment.NewLine, files);
		}

		private void AddNewCamera()
		{
			if (_projectType == NewProjectType.FromExistingImages)
			{
				// Convention: Input files are chosen using OpenFileDialog, directory is chosen first image file, single string contains all files, separator is Environment.NewLine
				var firstImageFile = _inputFiles;
				// The first image is the text before the first separator. With a single file there
				// is no separator and the whole string is used.
				if (_inputFiles.Contains(Environment.NewLine))
					firstImageFile = _inputFiles.Substring(0, _inputFiles.IndexOf(Environment.NewLine, StringComparison.Ordinal));
				NewCameraImported.SafeInvoke(this, new NewCameraImportedEventArgs(firstImageFile, _inputFiles));
			}
			else if (_projectType == NewProjectType.FromExistingVideos)
			{
				// A video has no first image file, so null is passed in its place.
				NewCameraImported.SafeInvoke(this, new NewCameraImportedEventArgs(null, _inputFiles));
			}
			else if (_projectType == NewProjectType.FromExistingProject)
			{
				var cameraImages = GetCameraImagesOfProjectFile();

				if (cameraImages == null)
				{
					MessageReporter.ShowWarnMessage(UiStrings.importProjectFileFailed, UIBaseResources.warningStr);
					return;
				}
				// One camera with no images aborts the whole import before any event fires, so no
				// partial set of cameras is reported.
				if (cameraImages.Any(item => item.Length == 0))
				{
					MessageReporter.ShowWarnMessage(UiStrings.importProjectFileFailed, UIBaseResources.warningStr);
					return;
				}

				// Raises one event per camera stored in the project file.
				foreach (var imageFiles in cameraImages)
				{
					//first array element is a path of the first image
					var firstImageFile = imageFiles[0];

					// Convention: Input files are chosen using OpenFileDialog, directory is chosen first image file, single string contains all files, separator is Environment.NewLine
					var inputFiles = ConvertFilesArrayToSingleString(imageFiles);
					NewCameraImported.SafeInvoke(this, new NewCameraImportedEventArgs(firstImageFile, inputFiles));
				}
			}
			else
			{
				throw new NotSupportedException("Only project from existing file(s) are supported.");
			}
		}

		private string[][] GetCameraImagesOfProjectFile()
		{
		    // Tries the current project format first, then the RC1 reader. Exceptions from both
		    // are swallowed, so a null result means neither format could be read.
		    var project = new ProjectFilePaths(_inputFiles);

		    string[][] images = null;
			try
			{
				images = project.GetAllImageFilePaths();
			}
			catch (Exception)
			{ }
			if(images == null)
			{ 
				try
				{
					images = ProjectFilePaths.GetAllImageFilePathsRC1(_inputFiles);
				}
				catch (Exception)
				{ }
            }
			return images;
		}
	}
}
