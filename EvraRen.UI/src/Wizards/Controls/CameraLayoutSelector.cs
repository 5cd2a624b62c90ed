/*
 * A wizard control where the user groups camera previews into camera units of three kinds: mono,
 * stereo and mono-stitched. Radio buttons pick which kind of unit the right-hand panel shows.
 * Previews come from live device cameras (SetAvailableCameras) or from imported files (the import
 * panel), and a mouse-down on them starts a drag. Two lists hold the shared state: _camerasUnits,
 * in creation order, drives what is shown and what the public methods return, and _cameraPreviews
 * lets live frames reach every preview with a given camera index. When a unit reports that its
 * minimum preview count is reached, another unit of the same type is appended. A unit dropped on
 * the delete panel is removed and its previews are disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.LicenseManager;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Presenter.Wizards.Views;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Wizards.Controls
{
    /// <summary>
    /// Provides dragging cameras and camera grouping functionality.
    /// </summary>
    public partial class CameraLayoutSelector : UserControl
    {
        #region Fields

        /// <summary>
        /// Facilitates assignment of the type of camera to <see cref="RadioButton"/> elements.
        /// </summary>
        private readonly RadioButtonGroup _categories;
        /// <summary>
        /// Keeps reference on selected radio button.
        /// </summary>
        private RadioButton _lastSelectedButton;

        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first because it creates the radio buttons and panels used
        /// below. The Tags must be set before any category change is handled, since the handlers
        /// cast Tag to Type.
        /// </summary>
        public CameraLayoutSelector()
        {
            InitializeComponent();

            // Each button's Tag holds the exact unit Type that CameraCategoryChanged,
            // UpdateCategoryText and Rollback compare against with GetType().
            _monoCams.Tag = typeof(CamerasUnitMono);
            _stereoCams.Tag = typeof(CamerasUnitStereo);
            _monoStitchedCams.Tag = typeof(CamerasUnitMonoStitched);
            // Inits radiobutton group for camera type selection.
            _categories = new RadioButtonGroup(new[] { _monoCams, _stereoCams, _monoStitchedCams });

            PrepareCamerasUnits();
            RegisterUIEvents();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Passes through the import panel's copy setting unchanged.
        /// </summary>
        internal bool CopyImageFiles
        {
            get { return _importCameraPanel.CopyImageFiles; }
        }

        /// <summary>
        /// The import panel's visibility doubles as the enabled flag; SetProjectType also sets it.
        /// </summary>
        internal bool IsImportExistingFilesEnabled
        {
            get { return _importCameraPanel.Visible; }
            set { _importCameraPanel.Visible = value; }
        }

        #endregion

        #region Methods
        #region Private

        /// <summary>
        /// Only control-level events are wired here; per-unit handlers are attached in
        /// RegisterCamerasUnitEvents and per-preview handlers where each preview is created.
        /// </summary>
        private void RegisterUIEvents()
        {
            _categories.SelectedItemChanged += CameraCategoryChanged;
            _deleteCamerasUnit.DragEnter += DeleteCamerasUnit_DragEnter;
            _deleteCamerasUnit.DragDrop += DeleteCamerasUnit_DragDrop;
            _importCameraPanel.NewCameraImported += ImportCameraPanel_NewCameraImported;
        }

        #region Camera set's sorting

        /// <summary>
        /// Starts with one unit of each type and shows only the mono ones, matching the designer,
        /// which checks _monoCams and colours it. A count of 0 makes UpdateRadioButtonText strip
        /// any "(n)" suffix from the button texts.
        /// </summary>
        private void PrepareCamerasUnits()
        {
            AddCamerasUnit<CamerasUnitMono>();
            AddCamerasUnit<CamerasUnitStereo>();
            AddCamerasUnit<CamerasUnitMonoStitched>();
            _lastSelectedButton = _monoCams;

            var monoCamerasUnits = _camerasUnits.Where(unit => unit is CamerasUnitMono);
            DisplayCamerasUnits(monoCamerasUnits.ToArray());
            UpdateRadioButtonText(_monoCams, 0);
            UpdateRadioButtonText(_stereoCams, 0);
            UpdateRadioButtonText(_monoStitchedCams, 0);
        }

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on T; without one it
        /// throws at run time, because the constraint does not require new(). Handlers are attached
        /// before the unit enters the list, so no unit in _camerasUnits is left without them.
        /// </summary>
        private void AddCamerasUnit<T>()
            where T : CamerasUnit
        {
            CamerasUnit camerasUnit = (T)Activator.CreateInstance(typeof(T));
            RegisterCamerasUnitEvents(camerasUnit);
            _camerasUnits.Add(camerasUnit);
        }

        /// <summary>
        /// Reaching the minimum appends a fresh unit. An added preview refreshes the count text and
        /// is tracked in _cameraPreviews. A mouse-down starts a drag.
        /// </summary>
        private void RegisterCamerasUnitEvents(CamerasUnit camerasUnit)
        {
            camerasUnit.MinCameraPreviewsReached += CamerasUnit_CamerasUnitFinished;
            camerasUnit.CameraPreviewAdded += CamerasUnit_CameraPreviewsAdded;
            camerasUnit.MouseDown += DragDropStarting;
        }

        /// <summary>
        /// Both license flags are read on every category change. An unlicensed choice re-checks the
        /// previous button and shows a warning. A licensed choice moves the highlight colour and
        /// shows only units of the new type.
        /// </summary>
        private void CameraCategoryChanged(object sender, EventArgs e)
        {
            var hasStereoLicense = RegistrationManager.Instance.CurrentLicense.ModuleLicenseTypes.HasFlag(ModuleLicenseType.ThreeDVideo);
            var hasMonoStitchingLicense = RegistrationManager.Instance.CurrentMapper.GetFeatureBool(
                LicensedBoolFeature.System_StitchedCameras);

            if ((_categories.SelectedItem == _stereoCams && !hasStereoLicense) || (_categories.SelectedItem == _monoStitchedCams && !hasMonoStitchingLicense))
            {
                _lastSelectedButton.Checked = true;
                MessageBox.Show(this, UiStrings.featureLimitedByLicense,
                    Base.Properties.UIBaseResources.warningStr, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            else
            {
                // The previous colour is read before every button is reset to white, because the
                // previous button is one of them. For example, mono Silver → stereo: all buttons
                // white, then stereo Silver.
                Color previosSelectedColor = _lastSelectedButton.BackColor;
                _categories.Buttons.ForEach(item => item.BackColor = Color.White);
                _categories.SelectedItem.BackColor = previosSelectedColor;
                _lastSelectedButton = _categories.SelectedItem;

                Type tag = (Type)_categories.SelectedItem.Tag;

                var camerasUnits = _camerasUnits.Where(unit => unit.GetType() == tag).ToArray();
                DisplayCamerasUnits(camerasUnits);
            }
        }

        /// <summary>
        /// Controls.Clear detaches the units without disposing them, so they stay in _camerasUnits
        /// and can be shown again later. OfType&lt;Control&gt; keeps only entries that are
        /// controls.
        /// </summary>
        private void DisplayCamerasUnits(CamerasUnit[] camerasUnits)
        {
            _flowCamerasUnits.Controls.Clear();
            _flowCamerasUnits.Controls.AddRange(camerasUnits.OfType<Control>().ToArray());
        }

        /// <summary>
        /// The sender's runtime type decides which kind of unit is appended and then displayed.
        /// </summary>
        private void CamerasUnit_CamerasUnitFinished(object sender, EventArgs e)
        {
            CamerasUnit camerasUnit = sender as CamerasUnit;
            if (camerasUnit != null) AddAndDisplayCamerasUnits(camerasUnit.GetType());
        }

        /// <summary>
        /// Adds new camerasUnit of type <see cref="camerasUnitType"/> to <see cref="_camerasUnits"/> and
        /// displays it.
        /// </summary>
        /// <param name="camerasUnitType">Type of camerasUnit to add.</param>
        private void AddAndDisplayCamerasUnits(Type camerasUnitType)
        {
            // Only the three known types create a unit; any other type adds nothing and just
            // redisplays the units that match it.
            if (camerasUnitType == typeof(CamerasUnitMono))
                AddCamerasUnit<CamerasUnitMono>();
            else if (camerasUnitType == typeof(CamerasUnitStereo))
                AddCamerasUnit<CamerasUnitStereo>();
            else if (camerasUnitType == typeof(CamerasUnitMonoStitched))
                AddCamerasUnit<CamerasUnitMonoStitched>();

            var camerasUnits = _camerasUnits.Where(unit => unit.GetType() == camerasUnitType);
            DisplayCamerasUnits(camerasUnits.ToArray());
        }

        /// <summary>
        /// Only left-button presses start a drag. Units are dragged as Move, which is the effect
        /// the delete panel accepts, and empty units are not dragged at all. Previews are dragged
        /// as Copy, so one preview can be dropped into several units;
        /// IsNecessaryToChooseEssentialCameras and the uniqueness checks look for exactly that
        /// sharing.
        /// </summary>
        private void DragDropStarting(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            CamerasUnit senderAsCamerasUnit = sender as CamerasUnit;
            if (senderAsCamerasUnit != null)
            {
                if (!senderAsCamerasUnit.IsEmpty) senderAsCamerasUnit.DoDragDrop(senderAsCamerasUnit, DragDropEffects.Move);
            }
            else if (sender is CameraPreview)
            {
                CameraPreview preview = (CameraPreview) sender;
                preview.DoDragDrop(preview, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// The count text depends only on unit state, not on _cameraPreviews, so the order of these
        /// two steps does not matter.
        /// </summary>
        private void CamerasUnit_CameraPreviewsAdded(object sender, CameraPreviewAddedEventArgs e)
        {
            UpdateCategoryText();
            _cameraPreviews.Add(e.CameraPreview);
        }

        /// <summary>
        /// Counts units of the selected category that are both non-empty and finished, and updates
        /// only that category's button. For example, two finished mono units with previews plus one
        /// empty unit give a count of 2.
        /// </summary>
        private void UpdateCategoryText()
        {
            Type tag = (Type)_categories.SelectedItem.Tag;
            int camerasUnitCount = _camerasUnits
                .Count(unit => unit.GetType() == tag && !unit.IsEmpty && unit.IsFinished);
            if (tag == typeof(CamerasUnitMono))
                UpdateRadioButtonText(_monoCams, camerasUnitCount);
            else if (tag == typeof(CamerasUnitStereo))
                UpdateRadioButtonText(_stereoCams, camerasUnitCount);
            else if (tag == typeof(CamerasUnitMonoStitched))
                UpdateRadioButtonText(_monoStitchedCams, camerasUnitCount);
        }

        /// <summary>
        /// Everything from the first "(" onward is dropped, so a base label must not contain "(".
        /// For example, "Stereo (1)" with a count of 2 becomes "Stereo " and then "Stereo (2)";
        /// with a count of 0 it becomes "Stereo ", and the trailing space is kept.
        /// </summary>
        private void UpdateRadioButtonText(RadioButton button, int camerasUnitCount)
        {
            string text = button.Text;
            int index = button.Text.IndexOf("(", StringComparison.Ordinal);
            if (index != -1) text = button.Text.Substring(0, index);
            if (camerasUnitCount > 0 && !text.EndsWith(" ")) text += " ";
            if (camerasUnitCount > 0) text += string.Format("({0})", camerasUnitCount);
            button.Text = text;
        }

        /// <summary>
        /// Only data in one of the three unit formats is accepted, so a preview dragged as Copy is
        /// refused here and cannot be deleted this way.
        /// </summary>
        private void DeleteCamerasUnit_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(CamerasUnitMono)) ||
                e.Data.GetDataPresent(typeof(CamerasUnitStereo)) ||
                e.Data.GetDataPresent(typeof(CamerasUnitMonoStitched)))
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// The unit is read back using whichever of the three formats is present; if none is,
        /// nothing is deleted.
        /// </summary>
        private void DeleteCamerasUnit_DragDrop(object sender, DragEventArgs e)
        {
            CamerasUnit camerasUnit = null;
            if (e.Data.GetDataPresent(typeof(CamerasUnitMono)))
                camerasUnit = e.Data.GetData(typeof (CamerasUnitMono)) as CamerasUnit;
            else if (e.Data.GetDataPresent(typeof(CamerasUnitStereo)))
                camerasUnit = e.Data.GetData(typeof (CamerasUnitStereo)) as CamerasUnit;
            else if (e.Data.GetDataPresent(typeof(CamerasUnitMonoStitched)))
                camerasUnit = e.Data.GetData(typeof (CamerasUnitMonoStitched)) as CamerasUnit;
            if (camerasUnit != null) DeleteCamerasUnit(camerasUnit);
        }

        /// <summary>
        /// After removal, if no remaining unit of that type is empty or unfinished (including when
        /// none remain), a new one is appended so there is still one to drop previews into;
        /// otherwise the remaining units are redisplayed. For example, deleting a finished mono
        /// unit while an empty mono unit exists only redisplays. The deleted unit's previews are
        /// then untracked and disposed, and the count text is refreshed.
        /// </summary>
        private void DeleteCamerasUnit(CamerasUnit camerasUnit)
        {
            _camerasUnits.Remove(camerasUnit);
            CamerasUnit[] camerasUnits = _camerasUnits.Where(unit => unit.GetType() == camerasUnit.GetType()).ToArray();
            if (!camerasUnits.Any(item => item.IsEmpty || !item.IsFinished))
            {
                AddAndDisplayCamerasUnits(camerasUnit.GetType());
            }
            else
            {
                DisplayCamerasUnits(camerasUnits);
            }
            CameraPreview[] cameraPreviews = camerasUnit.GetCameraPreviews();
            cameraPreviews.ForEach(item => _cameraPreviews.Remove(item));
            cameraPreviews.ForEach(item => item.Dispose());
            UpdateCategoryText();
        }

        #endregion

        /// <summary>
        /// When no preview path is given, the frame is null and the size is empty. The frame is
        /// disposed at the end of the using block, after SetImage.
        /// </summary>
        private void ImportCameraPanel_NewCameraImported(object sender, NewCameraImportedEventArgs e)
        {
            using (var frame = !string.IsNullOrEmpty(e.PreviewFilePath) 
                ? CameraFrameData.Load(e.PreviewFilePath, null, true) 
                : null)
            {
                var size = frame != null ? new Size(frame.Width, frame.Height) : new Size();

                // The new preview's index is the current number of available previews; for
                // example, after three available previews the import gets index 3.
                int cameraIndex = _flowAvailableCameras.Controls.Count;
                var cameraPreview = new CameraPreview(e.ImagePath, size, cameraIndex);
                cameraPreview.SetImage(frame);
                cameraPreview.MouseDown += DragDropStarting;
                _flowAvailableCameras.Controls.Add(cameraPreview);
                _cameraPreviews.Add(cameraPreview);
            }
        }

        #region Camera available setting

        /// <summary>
        /// The index passed on is the camera's position in propertyCameras.Cameras, with skipped
        /// null cameras still counted. This is the index UpdateCameraPreview later matches. The AOI
        /// is set to the full maximum frame size at the origin.
        /// </summary>
        internal void SetAvailableCameras(IPropertyCameras propertyCameras)
        {
            if (propertyCameras == null) throw new ArgumentNullException();
            for(int i=0;i<propertyCameras.Cameras.Count; ++i)
            {
                IPropertyCamera item = propertyCameras.Cameras[i];
                if (item.DeviceCameraInfo.IsNullCamera) { continue; }

                DeviceCameraInfo info = item.DeviceCameraInfo;
                info.AOI = new Rectangle(new Point(), item.MaxFrameSize);
                CameraPreview camPreview = new CameraPreview(info, item.MaxFrameSize, i);
                camPreview.MouseDown += DragDropStarting;
                _flowAvailableCameras.Controls.Add(camPreview);
                _cameraPreviews.Add(camPreview);
            }
        }

        #endregion

        internal void SetProjectType(NewProjectType projectType)
        {
            // If it is playback mode, make it not visible.
            bool liveProject = projectType == NewProjectType.FromExistingImages || 
                                projectType == NewProjectType.FromExistingVideos ||
                                projectType == NewProjectType.FromExistingProject;
            // Only projects made from images, videos or another project show the import panel.
            // Every other project type hides it.
            _importCameraPanel.Visible = liveProject;
            // The panel receives the project type whether or not it is now visible.
            _importCameraPanel.SetProjectType(projectType);
        }

        #endregion
        #region Internal

        /// <summary>
        /// Used to preview selected camera in Camera->Select cameras.
        /// </summary>
        /// <param name="cameraIndex">The camera index for which current frame will be displayed.</param>
        /// <param name="cameraFrameData">Single camera frame.</param>
        internal void UpdateCameraPreview(int cameraIndex, CameraFrameData cameraFrameData)
        {
            // Every tracked preview with this index gets the frame, both in the available list and
            // inside units, because previews added to units are also recorded in _cameraPreviews.
            _cameraPreviews.Where(item => item.CameraIndex == cameraIndex).ForEach(
                item => item.SetImage(cameraFrameData));
        }
        
        /// <summary>
        /// Rollback CamerasUnits and CameraPreviews so the wizard has the state
        /// it had before the last step cancel.
        /// </summary>
        internal void Rollback()
        {
            // Every unit, whether shown or not, is reset to essential with its add icon visible,
            // and then only the selected category is redisplayed.
            _camerasUnits.ForEach(item => item.IsEssential = true);
            _camerasUnits.ForEach(item => item.IsAddCameraIconVisible = true);

            // Get only camera units with selected cameras type from categories group box
            var cameraUnitType = (Type)_categories.SelectedItem.Tag;
            var camerasUnitsOfSelectedType = _camerasUnits.Where(unit => unit.GetType() == cameraUnitType);
            DisplayCamerasUnits(camerasUnitsOfSelectedType.ToArray());
        }

        #endregion
        #region Public

        /// <summary>
        /// Returns camera units with at least one <see cref="CameraPreview"/>.
        /// without any other actions the result will always be an empty array
        /// </summary>
        /// <returns>Dense group array.</returns>
        public CamerasUnit[] GetSelectedCamerasUnits()
        {
            // Non-empty units of all three types are returned in creation order, whatever category
            // is currently shown.
            return _camerasUnits.Where(item => !item.IsEmpty).ToArray();
        }

        /// <summary>
        /// Returns the image count for the first camera in the first camera group.
        /// </summary>
        /// <returns>Count of the images found for the first camera in the camera configuration.</returns>
        public int GetImageCount()
        {
            // Uses the first non-empty unit in creation order and its first preview; returns 0
            // when either is missing.
            CamerasUnit camerasUnit = GetSelectedCamerasUnits().FirstOrDefault();
            if (camerasUnit == null) return 0;
            CameraPreview preview = camerasUnit.GetCameraPreviews().FirstOrDefault();
            if (preview == null) return 0;
            return preview.GetImageCount();
        }

        /// <summary>
        /// Returns the selected camera configuration.
        /// </summary>
        /// <returns>The selected camera configuration.</returns>
        public SceneSetup GetSelectedCameraConfigs()
        {
            // Builds one group per non-empty unit, in the same order. A preview with
            // DeviceCameraInfo counts as a live camera, and any other preview as an imported file.
            CamerasUnit[] selectedUnits = GetSelectedCamerasUnits();
            var sceneGroups = new SceneGroupConfig[selectedUnits.Length];
            for (int j = 0; j < selectedUnits.Length; j++)
            {
                sceneGroups[j] = new SceneGroupConfig(selectedUnits[j].Type);
                foreach (CameraPreview preview in selectedUnits[j].GetCameraPreviews())
                {
                    // Add live cameras
                    if (preview.DeviceCameraInfo != null)
                    {
                        sceneGroups[j].AddLiveCamera(preview.DeviceCameraInfo);
                    }
                    else // or imported images
                    {
                        sceneGroups[j].AddImportedCamera(preview.ImportedImageOrVideoFile);
                    }
                }
            }
            return new SceneSetup(sceneGroups);
        }

        /// <summary>
        /// Test whether all selected cameras are unique and one of them must be selected as resulting
        /// for further processing.
        /// </summary>
        /// <returns>True if necessary, false otherwise.</returns>
        public bool IsNecessaryToChooseEssentialCameras()
        {
            // Units that share at least one preview with another selected unit are collected, and
            // the result is true when some selected unit shares none. For example, A{p1,p2},
            // B{p2,p3}, C{p4} collect {A,B}; 2 ≠ 3 gives true. With zero units, 0 equals 0 and the
            // result is false.
            List<CamerasUnit> differentUnits = new List<CamerasUnit>();
            var camUnits = GetSelectedCamerasUnits();
            // Cameras unit essential action is available only if there are more than one selected group
            if (camUnits.Length == 1) return false;
            for (int i = 0; i < camUnits.Length; ++i)
            {
                var previews = camUnits[i].GetCameraPreviews();
                for (int j = i + 1; j < camUnits.Length; ++j)
                {
                    if (previews.Any(item => camUnits[j].Contains(item)))
                    {
                        differentUnits.Add(camUnits[i]);
                        differentUnits.Add(camUnits[j]);
                    }
                }
            }
            return differentUnits.Distinct().ToArray().Length != camUnits.Length;
        }

        /// <summary>
        /// Validates all selected cameras.
        /// </summary>
        /// <returns>Reasons why any camera is not valid. Empty collection of valid cameras.</returns>
        public IReadOnlyList<string> ValidateCameras()
        {
            // Per-unit messages come first, then one message per type that has duplicate units,
            // then the image-count check; an empty list means valid.
            List<string> results = new List<string>();
            // Call all camerasUnits validation routines to test it's specific type validation.
            GetSelectedCamerasUnits().ForEach(item => results.AddRange(item.ValidateCameraUnit()));
            if (!ValidateCamerasUnitUniqueness<CamerasUnitMono>())
                results.Add(UiStrings.camerasUnitMonoNotUnique);
            if (!ValidateCamerasUnitUniqueness<CamerasUnitStereo>())
                results.Add(UiStrings.camerasUnitStereoNotUnique);
            if (!ValidateCamerasUnitUniqueness<CamerasUnitMonoStitched>())
                results.Add(UiStrings.camerasUnitMonoStitchedNotUnique);
            if (!ValidateImporedImageCountEquality())
                results.Add(UiStrings.camerasUnitImportedImageCntMismatch);
            return results;
        }

        /// <summary>
        /// Validates <see cref="CamerasUnit"/>'s uniqueness denoted by generic type parameter.
        /// </summary>
        /// <typeparam name="T">Type of cameras unit to be validated for uniqueness against
        /// other cameras unit's of the same type.</typeparam>
        /// <returns>True in necessary. False otherwise.</returns>
        private bool ValidateCamerasUnitUniqueness<T>()
            where T : CamerasUnit
        {
            // Two non-empty units of type T count as duplicates when they hold the same number of
            // previews and every preview of one is contained in the other, whatever the order. For
            // example, A{p1,p2} and B{p2,p1} fail.
            var camUnits = _camerasUnits.Where(item => item is T && !item.IsEmpty).ToArray();
            for(int i = 0; i < camUnits.Length; ++i)
            {
                var previews = camUnits[i].GetCameraPreviews();
                for (int j = i + 1; j < camUnits.Length; ++j)
                {
                    if (camUnits[i].CurrentCameraPreviewsCount == camUnits[j].CurrentCameraPreviewsCount &&
                        previews.All(item => camUnits[j].Contains(item)))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Verify that all imported image camera previews have the same number of images.
        /// </summary>
        /// <returns>True if the image counts are all the same, false otherwise.</returns>
        private bool ValidateImporedImageCountEquality()
        {
            // Covers previews of every selected unit, live ones included, and compares each count
            // with the first preview's count; with no previews the check passes.
            var cameraPreviews = GetSelectedCamerasUnits().SelectMany(item => item.GetCameraPreviews()).ToArray();
            if (cameraPreviews.Length > 0)
            {
                int imageCount = cameraPreviews[0].GetImageCount();
                return cameraPreviews.All(item => item.GetImageCount() == imageCount);
            }
            return true;
        }

        #endregion
        #endregion
        #region Fields


        /// <summary>
        /// Holds every preview created here or added to a unit; a preview leaves it only when its
        /// unit is deleted.
        /// </summary>
        private readonly List<CameraPreview> _cameraPreviews = new List<CameraPreview>();
        /// <summary>
        /// Holds units of all three types, both shown and hidden, in creation order; the display,
        /// validation and scene setup are all filtered from it.
        /// </summary>
        private readonly List<CamerasUnit> _camerasUnits = new List<CamerasUnit>();

        #endregion
        #region Components

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Only the designer container is disposed explicitly; the base call handles the control's
        /// own children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraLayoutSelector));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._monoCams = new System.Windows.Forms.RadioButton();
            this._stereoCams = new System.Windows.Forms.RadioButton();
            this._monoStitchedCams = new System.Windows.Forms.RadioButton();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.label1 = new System.Windows.Forms.Label();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.label3 = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._flowAvailableCameras = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this._flowCamerasUnits = new System.Windows.Forms.FlowLayoutPanel();
            this._deleteCamerasUnit = new System.Windows.Forms.Panel();
            this._importCameraPanel = new EvraRen.UI.Wizards.Controls.ImportCameraPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.splitter1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.splitter2, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel4, 4, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._monoCams, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._stereoCams, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this._monoStitchedCams, 0, 2);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _monoCams
            // 
            resources.ApplyResources(this._monoCams, "_monoCams");
            this._monoCams.BackColor = System.Drawing.Color.Silver;
            this._monoCams.Checked = true;
            this._monoCams.Name = "_monoCams";
            this._monoCams.TabStop = true;
            this._monoCams.UseVisualStyleBackColor = false;
            // 
            // _stereoCams
            // 
            resources.ApplyResources(this._stereoCams, "_stereoCams");
            this._stereoCams.Name = "_stereoCams";
            this._stereoCams.UseVisualStyleBackColor = true;
            // 
            // _monoStitchedCams
            // 
            resources.ApplyResources(this._monoStitchedCams, "_monoStitchedCams");
            this._monoStitchedCams.Name = "_monoStitchedCams";
            this._monoStitchedCams.UseVisualStyleBackColor = true;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.tableLayoutPanel1.SetRowSpan(this.splitter1, 2);
            this.splitter1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // splitter2
            // 
            this.splitter2.BackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.splitter2, "splitter2");
            this.splitter2.Name = "splitter2";
            this.tableLayoutPanel1.SetRowSpan(this.splitter2, 2);
            this.splitter2.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._importCameraPanel, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._flowAvailableCameras, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _flowAvailableCameras
            // 
            resources.ApplyResources(this._flowAvailableCameras, "_flowAvailableCameras");
            this._flowAvailableCameras.Name = "_flowAvailableCameras";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this._flowCamerasUnits, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this._deleteCamerasUnit, 0, 1);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // _flowCamerasUnits
            // 
            resources.ApplyResources(this._flowCamerasUnits, "_flowCamerasUnits");
            this._flowCamerasUnits.Name = "_flowCamerasUnits";
            // 
            // _deleteCamerasUnit
            // 
            this._deleteCamerasUnit.AllowDrop = true;
            resources.ApplyResources(this._deleteCamerasUnit, "_deleteCamerasUnit");
            this._deleteCamerasUnit.Name = "_deleteCamerasUnit";
            // 
            // _importCameraPanel
            // 
            resources.ApplyResources(this._importCameraPanel, "_importCameraPanel");
            this._importCameraPanel.Name = "_importCameraPanel";
            // 
            // CameraLayoutSelector
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CameraLayoutSelector";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        /// <summary>
        /// The designer leaves this button checked and coloured Silver, which is the state that
        /// PrepareCamerasUnits and the colour swap in CameraCategoryChanged start from.
        /// </summary>
        private System.Windows.Forms.RadioButton _monoCams;
        private System.Windows.Forms.RadioButton _stereoCams;
        private System.Windows.Forms.RadioButton _monoStitchedCams;
        private System.Windows.Forms.Splitter splitter1;
        /// <summary>
        /// Shows only units of the selected category; DisplayCamerasUnits replaces its contents
        /// each time.
        /// </summary>
        private System.Windows.Forms.FlowLayoutPanel _flowCamerasUnits;
        /// <summary>
        /// Holds live and imported previews; its control count sets the index of the next imported
        /// preview.
        /// </summary>
        private System.Windows.Forms.FlowLayoutPanel _flowAvailableCameras;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// The designer sets AllowDrop on this panel, and it acts as the drop target for deleting
        /// units.
        /// </summary>
        private System.Windows.Forms.Panel _deleteCamerasUnit;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private ImportCameraPanel _importCameraPanel;

        #endregion
    }
}
