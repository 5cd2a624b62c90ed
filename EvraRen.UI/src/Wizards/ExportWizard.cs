/*
 * Windows Forms dialog, built on an AeroWizard control, that gathers export choices: which series
 * or areas to export, the output file, format parameters in a property grid and, for project
 * export, whether and how to copy reference frames. Every public constructor chains to the private
 * one, which builds the controls, binds the parameters object to the grid and wires events; each
 * then hides the pages its export type does not use. Page commit handlers block moving on when
 * nothing is selected or no output path is set. Callers read the outcome through the public
 * properties and GetSelectedValues.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AeroWizard;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Export;
using EvraRen.UI.Controls;
using EvraRen.UI.Panels;
using EvraRen.UI.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using SharedCvTypes;
using static EvraRen.UI.Base.Services.MessageReporter;
using UIBaseResources = EvraRen.UI.Base.Properties.UIBaseResources;

namespace EvraRen.UI.Wizards
{
    public class ExportWizard : Form
    {
        #region Fields

        /// <summary>
        /// Makes the three conversion radio buttons act as one choice. SelectedItem's Tag holds the
        /// target extension, and the Tags are only assigned in the project constructor.
        /// </summary>
        private readonly RadioButtonGroup _conversionTypeRBGroup;

        private readonly ExportType _exportType;
        /// <summary>
        /// Set only by the project constructor. Every frame file's size is multiplied by this value
        /// in the size estimate.
        /// </summary>
        private readonly int _frameCount;
        /// <summary>
        /// Stays null for every export type except project data.
        /// </summary>
        private readonly IReadOnlyList<string> _referenceFrameFilePaths;

        #endregion

        #region Constructors and Destructor
        /// <summary>
        /// InitializeComponent must run first because it creates the radio buttons the group wraps.
        /// Events are registered last, so the chained constructor's later changes to the checkbox
        /// already raise CheckedChanged. The parameters argument is null for VTK and project
        /// export, which leaves the grid empty.
        /// </summary>
        private ExportWizard(ExportType exportType, object parameters)
        {
            InitializeComponent();

            _conversionTypeRBGroup = new RadioButtonGroup(new[] { _doNotConvertBtn, _convertToJpegBtn, _convertToPngBtn });

            _fileFormatPropertyGrid.SelectedObject = parameters;

            _exportType = exportType;

            RegisterUIEvents();
        }

        public ExportWizard(IReadOnlyList<string> availableSeries, GraphDataCsvExportParameters parameters)
            : this(ExportType.GraphData, parameters)
        {
            // With a single series there is nothing to choose, so the selection page is skipped.
            _seriesSelectorPage.Suppress = availableSeries.Count == 1;
            _selectExportedDataPanel.SetAvailableValues(availableSeries);
            _selectExportedDataPanel.EnableMultiSelect(true);
        }

        public ExportWizard(string availableArea, AreaDataCsvExportParameters parameters)
            : this(ExportType.AreaData, parameters)
        {
            _seriesSelectorPage.Suppress = true;
            _selectExportedDataPanel.SetAvailableValues(new[] { availableArea });
            _selectExportedDataPanel.EnableMultiSelect(false);
        }

        public ExportWizard(IReadOnlyList<string> availableAreas, AreaDataStlExportParameters parameters)
            : this(ExportType.STLData, parameters)
        {
            _seriesSelectorPage.Suppress = availableAreas.Count == 1;
            _selectExportedDataPanel.SetAvailableValues(availableAreas);
            _selectExportedDataPanel.EnableMultiSelect(false);
        }

        public ExportWizard(IReadOnlyList<string> availableAreas)
            : this(ExportType.VTKData, null)
        {
            _seriesSelectorPage.Suppress = availableAreas.Count == 1;
            _selectExportedDataPanel.SetAvailableValues(availableAreas);
            _selectExportedDataPanel.EnableMultiSelect(false);
        }

        public ExportWizard(string projectFileName, IReadOnlyList<string> referenceFrameFilePaths, int frameCount,
            bool isProjectOffline)
            : this(ExportType.ProjectData, null)
        {
            _referenceFrameFilePaths = referenceFrameFilePaths;
            _frameCount = frameCount;

            // Project export uses only the file-and-images page, so both earlier pages are hidden.
            _seriesSelectorPage.Suppress = true;
            _fileFormatPage.Suppress = true;

            var settings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            _saveProjectFileDialog.InitialDirectory = settings.ExamplesSettings.ExamplesLocalPath;
            _saveProjectFileDialog.FileName = projectFileName;

            // An empty Tag means frames are copied as they are. SelectedConversionExtension
            // returns this value when the first button is selected.
            _doNotConvertBtn.Tag = string.Empty;
            _convertToJpegBtn.Tag = ".jpg";
            _convertToPngBtn.Tag = ".png";

            // Frames can be copied only when a list was given and every listed file exists. A null
            // list leaves the checkbox unchecked and disabled.
            var fileExist = referenceFrameFilePaths != null && referenceFrameFilePaths.All(File.Exists);
            _copyFramesChb.Checked = fileExist;
            // An offline project disables the checkbox but keeps its checked state, so frames can
            // still be copied.
            _copyFramesChb.Enabled = !isProjectOffline & fileExist;

            // The checkbox starts checked in the designer, so if fileExist is true Checked does
            // not change and no event fires. This explicit call syncs the dependent controls in
            // that case.
            UpdateImageControlsAvailability();
        }

        #endregion

        #region Properties
        /// <summary>
        /// The output path comes from the textbox on the page that the export type shows.
        /// </summary>
        public string OutputFileName => _exportType == ExportType.ProjectData ? _projectFilePath.Text : _exportedFilePath.Text;
        public bool CopyProjectFrames => _copyFramesChb.Checked;
        /// <summary>
        /// Yields an empty string whenever frames are not being copied, whatever radio button is
        /// selected.
        /// </summary>
        public string SelectedConversionExtension => CopyProjectFrames? (string)_conversionTypeRBGroup.SelectedItem.Tag : string.Empty;

        #endregion
        
        #region Methods

        public IReadOnlyList<string> GetSelectedValues()
        {
            return _selectExportedDataPanel.GetSelectedValues();
        }
        #endregion

        #region Private members

        private void RegisterUIEvents()
        {
            _seriesSelectorPage.Commit += SeriesSelectorPage_Commit;
            _fileFormatPage.Commit += FileFormatPage_Commit;
            _chooseFile.Click += ChooseFile_Click;

            _fileAndImagesPage.Commit += FileAndImagesPage_Commit;
            _chooseProjectFile.Click += ChooseProjectFile_Click;
            _copyFramesChb.CheckedChanged += (s, e) => UpdateImageControlsAvailability();
            _fileAndImagesPage.Enter += (s, e) => UpdateEstimatedPackageSize();

            _conversionTypeRBGroup.SelectedItemChanged += (s, e) => UpdateEstimatedPackageSize();
        }

        private void UpdateImageControlsAvailability()
        {
            var available = _copyFramesChb.Checked;
            _convertToJpegBtn.Enabled = _convertToPngBtn.Enabled = _doNotConvertBtn.Enabled = available;
            _estimatedSizeHeaderLbl.Visible = _estimatedSizeLbl.Visible = available;
        }

        /// <summary>
        /// Measures real encoded sizes when a conversion is chosen. Each reference frame is loaded
        /// and saved to a temporary file with the target extension, then the temporary files are
        /// measured and deleted afterwards.
        /// </summary>
        private void UpdateEstimatedPackageSize()
        {
            if (!CopyProjectFrames)
                return;

            var paths = _referenceFrameFilePaths.ToArray();
            if (!string.IsNullOrEmpty(SelectedConversionExtension))
            {
                for (var i = 0; i < paths.Length; i++)
                {
                    var image = GrayImage.Load(paths[i]);
                    // GetTempFileName creates an empty placeholder. Changing the extension gives a
                    // fresh path, so the placeholder is removed and the image is written to the
                    // new path.
                    var tempFile = Path.GetTempFileName();
                    var convertedPath = Path.ChangeExtension(tempFile, SelectedConversionExtension);
                    File.Delete(tempFile);
                    image.Save(convertedPath);
                    paths[i] = convertedPath;
                }
            }

            // Each reference file's length is multiplied by the frame count and the results are
            // summed. For example, two 300,000-byte files with 10 frames give 6,000,000 bytes.
            var overallSize = paths.Select(item =>new FileInfo(item)).Sum(item=> item.Length * _frameCount);
            // Integer division truncates the megabyte count, so 6,000,000 bytes shows "5 MB" and
            // 500,000 bytes shows "<0 MB".
            _estimatedSizeLbl.Text = (overallSize < 1048576 ? "<" : "") + // less then 1MB, but not 0
                overallSize / 1048576 + " MB";

            if (!string.IsNullOrEmpty(SelectedConversionExtension))
            {
                // Only converted copies are deleted. Without a conversion the paths are the
                // original frame files.
                paths.ForEach(File.Delete);
            }
        }

        private void SeriesSelectorPage_Commit(object sender, WizardPageConfirmEventArgs e)
        {
            if (GetSelectedValues().Count == 0)
            {
                e.Cancel = true;
                ShowWarnMessage(UiStrings.noDataToExport, UIBaseResources.warningStr);
            }
        }

        private void FileFormatPage_Commit(object sender, WizardPageConfirmEventArgs e)
        {                                  
            // The textbox is read-only, so it can only be filled through ChooseFile_Click.
            e.Cancel = string.IsNullOrEmpty(_exportedFilePath.Text);
            if (e.Cancel) 
                ShowWarnMessage(UiStrings.noOutputFile, UIBaseResources.warningStr);
        }

        private void ChooseFile_Click(object sender, EventArgs e)
        {
            // The CSV dialog serves both graph and area data exports.
            var dialog = _exportType == ExportType.STLData? _saveStlFileDialog : _exportType == ExportType.VTKData ? _saveVtkFileDialog : _saveCsvFileDialog;
            if (dialog.ShowDialog() == DialogResult.OK)
                _exportedFilePath.Text = dialog.FileName;
        }

        private void FileAndImagesPage_Commit(object sender, WizardPageConfirmEventArgs e)
        {
            e.Cancel = string.IsNullOrEmpty(_projectFilePath.Text);
            if (e.Cancel)
                ShowWarnMessage(UiStrings.noOutputFile, UIBaseResources.warningStr);
        }

        private void ChooseProjectFile_Click(object sender, EventArgs e)
        {
            if (_saveProjectFileDialog.ShowDialog() == DialogResult.OK)
                _projectFilePath.Text = _saveProjectFileDialog.FileName;
        }

        #endregion

        #region Windows Forms Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The series page leads to the format page, and both the format page and
        /// the file-and-images page are finish pages.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportWizard));
            this.WizardControl = new AeroWizard.WizardControl();
            this._seriesSelectorPage = new AeroWizard.WizardPage();
            this._fileFormatPage = new AeroWizard.WizardPage();
            this._chooseFile = new System.Windows.Forms.Button();
            this._exportedFilePath = new System.Windows.Forms.TextBox();
            this._fileFormatPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this._fileAndImagesPage = new AeroWizard.WizardPage();
            this._estimatedSizeLbl = new System.Windows.Forms.Label();
            this._estimatedSizeHeaderLbl = new System.Windows.Forms.Label();
            this._convertToPngBtn = new System.Windows.Forms.RadioButton();
            this._convertToJpegBtn = new System.Windows.Forms.RadioButton();
            this._doNotConvertBtn = new System.Windows.Forms.RadioButton();
            this._copyFramesChb = new System.Windows.Forms.CheckBox();
            this._chooseProjectFile = new System.Windows.Forms.Button();
            this._projectFilePath = new System.Windows.Forms.TextBox();
            this._saveCsvFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._saveStlFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._saveProjectFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._saveVtkFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._selectExportedDataPanel = new EvraRen.UI.Panels.SelectExportedDataPanel();
            ((System.ComponentModel.ISupportInitialize)(this.WizardControl)).BeginInit();
            this._seriesSelectorPage.SuspendLayout();
            this._fileFormatPage.SuspendLayout();
            this._fileAndImagesPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // WizardControl
            // 
            this.WizardControl.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.WizardControl, "WizardControl");
            this.WizardControl.Name = "WizardControl";
            this.WizardControl.Pages.Add(this._seriesSelectorPage);
            this.WizardControl.Pages.Add(this._fileFormatPage);
            this.WizardControl.Pages.Add(this._fileAndImagesPage);
            // 
            // _seriesSelectorPage
            // 
            this._seriesSelectorPage.Controls.Add(this._selectExportedDataPanel);
            this._seriesSelectorPage.Name = "_seriesSelectorPage";
            this._seriesSelectorPage.NextPage = this._fileFormatPage;
            resources.ApplyResources(this._seriesSelectorPage, "_seriesSelectorPage");
            // 
            // _fileFormatPage
            // 
            this._fileFormatPage.Controls.Add(this._chooseFile);
            this._fileFormatPage.Controls.Add(this._exportedFilePath);
            this._fileFormatPage.Controls.Add(this._fileFormatPropertyGrid);
            this._fileFormatPage.IsFinishPage = true;
            this._fileFormatPage.Name = "_fileFormatPage";
            resources.ApplyResources(this._fileFormatPage, "_fileFormatPage");
            // 
            // _chooseFile
            // 
            resources.ApplyResources(this._chooseFile, "_chooseFile");
            this._chooseFile.Name = "_chooseFile";
            this._chooseFile.UseVisualStyleBackColor = true;
            // 
            // _exportedFilePath
            // 
            resources.ApplyResources(this._exportedFilePath, "_exportedFilePath");
            this._exportedFilePath.Name = "_exportedFilePath";
            this._exportedFilePath.ReadOnly = true;
            // 
            // _fileFormatPropertyGrid
            // 
            resources.ApplyResources(this._fileFormatPropertyGrid, "_fileFormatPropertyGrid");
            this._fileFormatPropertyGrid.Name = "_fileFormatPropertyGrid";
            this._fileFormatPropertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this._fileFormatPropertyGrid.ToolbarVisible = false;
            // 
            // _fileAndImagesPage
            // 
            this._fileAndImagesPage.Controls.Add(this._estimatedSizeLbl);
            this._fileAndImagesPage.Controls.Add(this._estimatedSizeHeaderLbl);
            this._fileAndImagesPage.Controls.Add(this._convertToPngBtn);
            this._fileAndImagesPage.Controls.Add(this._convertToJpegBtn);
            this._fileAndImagesPage.Controls.Add(this._doNotConvertBtn);
            this._fileAndImagesPage.Controls.Add(this._copyFramesChb);
            this._fileAndImagesPage.Controls.Add(this._chooseProjectFile);
            this._fileAndImagesPage.Controls.Add(this._projectFilePath);
            this._fileAndImagesPage.IsFinishPage = true;
            this._fileAndImagesPage.Name = "_fileAndImagesPage";
            resources.ApplyResources(this._fileAndImagesPage, "_fileAndImagesPage");
            // 
            // _estimatedSizeLbl
            // 
            resources.ApplyResources(this._estimatedSizeLbl, "_estimatedSizeLbl");
            this._estimatedSizeLbl.Name = "_estimatedSizeLbl";
            // 
            // _estimatedSizeHeaderLbl
            // 
            resources.ApplyResources(this._estimatedSizeHeaderLbl, "_estimatedSizeHeaderLbl");
            this._estimatedSizeHeaderLbl.Name = "_estimatedSizeHeaderLbl";
            // 
            // _convertToPngBtn
            // 
            resources.ApplyResources(this._convertToPngBtn, "_convertToPngBtn");
            this._convertToPngBtn.Name = "_convertToPngBtn";
            this._convertToPngBtn.UseVisualStyleBackColor = true;
            // 
            // _convertToJpegBtn
            // 
            resources.ApplyResources(this._convertToJpegBtn, "_convertToJpegBtn");
            this._convertToJpegBtn.Name = "_convertToJpegBtn";
            this._convertToJpegBtn.UseVisualStyleBackColor = true;
            // 
            // _doNotConvertBtn
            // 
            resources.ApplyResources(this._doNotConvertBtn, "_doNotConvertBtn");
            this._doNotConvertBtn.Checked = true;
            this._doNotConvertBtn.Name = "_doNotConvertBtn";
            this._doNotConvertBtn.TabStop = true;
            this._doNotConvertBtn.UseVisualStyleBackColor = true;
            // 
            // _copyFramesChb
            // 
            resources.ApplyResources(this._copyFramesChb, "_copyFramesChb");
            this._copyFramesChb.Checked = true;
            this._copyFramesChb.CheckState = System.Windows.Forms.CheckState.Checked;
            this._copyFramesChb.Name = "_copyFramesChb";
            this._copyFramesChb.UseVisualStyleBackColor = true;
            // 
            // _chooseProjectFile
            // 
            resources.ApplyResources(this._chooseProjectFile, "_chooseProjectFile");
            this._chooseProjectFile.Name = "_chooseProjectFile";
            this._chooseProjectFile.UseVisualStyleBackColor = true;
            // 
            // _projectFilePath
            // 
            resources.ApplyResources(this._projectFilePath, "_projectFilePath");
            this._projectFilePath.Name = "_projectFilePath";
            this._projectFilePath.ReadOnly = true;
            // 
            // _saveCsvFileDialog
            // 
            this._saveCsvFileDialog.DefaultExt = "csv";
            resources.ApplyResources(this._saveCsvFileDialog, "_saveCsvFileDialog");
            // 
            // _saveStlFileDialog
            // 
            this._saveStlFileDialog.DefaultExt = "stl";
            resources.ApplyResources(this._saveStlFileDialog, "_saveStlFileDialog");
            // 
            // _saveProjectFileDialog
            // 
            this._saveProjectFileDialog.DefaultExt = "mpr";
            resources.ApplyResources(this._saveProjectFileDialog, "_saveProjectFileDialog");
            this._saveProjectFileDialog.RestoreDirectory = true;
            // 
            // _saveVtkFileDialog
            // 
            this._saveVtkFileDialog.DefaultExt = "vtk";
            resources.ApplyResources(this._saveVtkFileDialog, "_saveVtkFileDialog");
            // 
            // _selectExportedDataPanel
            // 
            resources.ApplyResources(this._selectExportedDataPanel, "_selectExportedDataPanel");
            this._selectExportedDataPanel.Name = "_selectExportedDataPanel";
            // 
            // ExportWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.WizardControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ExportWizard";
            ((System.ComponentModel.ISupportInitialize)(this.WizardControl)).EndInit();
            this._seriesSelectorPage.ResumeLayout(false);
            this._fileFormatPage.ResumeLayout(false);
            this._fileFormatPage.PerformLayout();
            this._fileAndImagesPage.ResumeLayout(false);
            this._fileAndImagesPage.PerformLayout();
            this.ResumeLayout(false);
        }

        private IContainer components;

        private WizardControl WizardControl;
        private WizardPage _seriesSelectorPage;
        private SelectExportedDataPanel _selectExportedDataPanel;
        private WizardPage _fileFormatPage;
        private PropertyGrid _fileFormatPropertyGrid;
        private Button _chooseFile;
        private TextBox _exportedFilePath;
        private SaveFileDialog _saveCsvFileDialog;
        private SaveFileDialog _saveStlFileDialog;
        private WizardPage _fileAndImagesPage;
        private Button _chooseProjectFile;
        private TextBox _projectFilePath;
        private CheckBox _copyFramesChb;
        private Label _estimatedSizeLbl;
        private Label _estimatedSizeHeaderLbl;
        private RadioButton _convertToPngBtn;
        private RadioButton _convertToJpegBtn;
        private RadioButton _doNotConvertBtn;
        private SaveFileDialog _saveProjectFileDialog;
        private SaveFileDialog _saveVtkFileDialog;
        #endregion
    }
}
