using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.Domain;
using EvraRen.Domain.DataTypes;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Utilities;
using UiStrings = EvraRen.UI.Properties.UiStrings;

namespace EvraRen.UI.Wizards.Controls
{
    /// <summary>
    /// Base class of camera "unit." A unit is a container of camera previews,
    /// used in the configuration wizard. Each unit defines the number of
    /// allowed camera previews in the minimal and maximal range. At least minimal
    /// number of previews must be inserted into unit in order to advance to
    /// the next state in the configuration wizard. Up to maximal number of previews
    /// can be inserted into unit.
    /// </summary>
    public abstract partial class CamerasUnit : UserControl
    {
        protected readonly int MaxCameraPreviewsCount;
        protected readonly int MinCameraPreviewsCount;
        private readonly Size DefaultPreviewSize = new Size(65, 65);
        /// <summary>
        /// This flag is never cleared, so MinCameraPreviewsReached is raised at most once per unit.
        /// </summary>
        private bool _minReachedAlreadyReported = false;

        // Notifies client of this instance about certain events.
        internal event EventHandler MinCameraPreviewsReached;

        internal event EventHandler<CameraPreviewAddedEventArgs> CameraPreviewAdded;

        public event EventHandler<MouseEventArgs> MouseDown;

        /// <summary>
        /// Initializes a new instance of the <see cref="CamerasUnit"/> class.
        /// </summary>
        /// <param name="minCameraPreviewsCnt">
        /// Camera previews count that must be added to unit in order to advance
        /// to the next state of the configuration wizard
        /// </param>
        /// <param name="maxCameraPreviewsCnt">
        /// Maximum allowed number of camera previews that can be added to unit
        /// </param>
        protected CamerasUnit(int minCameraPreviewsCnt, int maxCameraPreviewsCnt)
        {
            InitializeComponent();
            RegisterUIEvents();

            // The two bounds are not checked against each other. With min 2 and max 4, the unit
            // turns finished on the second drop and refuses drags after the fourth.
            MinCameraPreviewsCount = minCameraPreviewsCnt;
            MaxCameraPreviewsCount = maxCameraPreviewsCnt;
        }

        public abstract SceneGroupConfigType Type { get; }

        /// <summary>
        /// Indicates if minimal required number of camera previews has been added
        /// to the unit.
        /// </summary>
        public bool IsFinished { get { return CurrentCameraPreviewsCount >= MinCameraPreviewsCount; } }

        /// <summary>
        /// Indicates if there are no camera previews in the unit.
        /// </summary>
        public bool IsEmpty { get { return CurrentCameraPreviewsCount == 0; } }

        /// <summary>
        /// Gets or sets a value indicating if camera preview(s) in this unit
        /// should stop the configuration wizard upon finishing.    
        /// </summary>
        public bool IsEssential
        {
            // Only the first preview is read. An empty unit reports false, and setting the value
            // while empty changes nothing.
            get { return (!IsEmpty) && GetCameraPreviews()[0].IsEssential; }
            set { GetCameraPreviews().ForEach(item => item.IsEssential = value); }
        }

        /// <summary>
        /// Indicates if add control (empty image, visible only when app is not
        /// being resized or when user is not dragging out the preview) should
        /// be visible.
        /// </summary>
        public bool IsAddCameraIconVisible
        {
            get { return _addCameraPreviewIcon.Visible; }
            // A request to show the icon is ignored once the maximum is reached.
            set { _addCameraPreviewIcon.Visible = (value && (!IsMaxControlsReached())); }
        }

        /// <summary>
        /// Gets current number of camera previews,  
        /// </summary>
        public int CurrentCameraPreviewsCount { get { return _flowPreviewPanel.Controls.Count - 1; } }

        /// <summary>
        /// Only controls present at construction are hooked here. Previews added later are wired in
        /// AddCameraPreview.
        /// </summary>
        private void RegisterUIEvents()
        {
            _flowPreviewPanel.DragEnter += PreviewPanel_DragEnter;
            _flowPreviewPanel.DragDrop += PreviewPanel_DragDrop;
            //forward any mouse click to client
            this.GetAllChildControls().ForEach(ctrl => ctrl.MouseDown += Control_MouseDown);
        }

        private void PreviewPanel_DragEnter(object sender, DragEventArgs e)
        {
            // Copy is offered only for a CameraPreview payload while below the maximum. None makes
            // the panel refuse the drop.
            if (e.Data.GetDataPresent(typeof(CameraPreview)) && !IsMaxControlsReached())
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Gets all camera preview objects contained in the unit.
        /// </summary>
        /// <returns>Array of camera previews contained in the unit.</returns>
        public CameraPreview[] GetCameraPreviews()
        {
            var result = new List<CameraPreview>();
            // The add icon is skipped, so the result holds only previews, in panel order.
            foreach (var item in _flowPreviewPanel.Controls)
            {
                var cameraPreview = item as CameraPreview;
                if (cameraPreview != null)
                    result.Add(cameraPreview);
            }

            return result.ToArray();
        }

        private void PreviewPanel_DragDrop(object sender, DragEventArgs e)
        {
            var testedCameraPreview = e.Data.GetData(typeof(CameraPreview)) as CameraPreview;

            if (!ValidateDroppedCameraPreview(testedCameraPreview))
                return;

            // A new preview is built from the dropped one and sized 65x65. The dropped instance
            // itself is not added here.
            var newCameraPreview = new CameraPreview(testedCameraPreview) { Size = DefaultPreviewSize };
            AddCameraPreview(newCameraPreview);

            HideCameraPreviewDescription(newCameraPreview);

            if (IsMaxControlsReached())
                IsAddCameraIconVisible = false;

            // The event is raised only on the drop that first meets the minimum.
            if (!_minReachedAlreadyReported && IsMinControlsReached())
            {
                _minReachedAlreadyReported = true;
                MinCameraPreviewsReached.SafeInvoke(this);
            }

            // The back color is light green once the minimum is met, and light red otherwise.
            SetBackColor(IsFinished);
        }

        public bool Contains(CameraPreview testedPreview)
        {
            foreach (var preview in GetCameraPreviews())
            {
                // CameraId is compared only when both previews carry DeviceCameraInfo. Otherwise
                // the imported file names are compared ordinally, which is case-sensitive.
                if (preview.DeviceCameraInfo != null && testedPreview.DeviceCameraInfo != null)
                {
                    if (preview.DeviceCameraInfo.CameraId == testedPreview.DeviceCameraInfo.CameraId)
                        return true;
                }
                else
                {
                    if (preview.ImportedImageOrVideoFile.Equals(testedPreview.ImportedImageOrVideoFile, StringComparison.Ordinal))
                        return true;
                }
            }

            return false;
        }

        private void AddCameraPreview(CameraPreview preview)
        {
            preview.MouseDown += Control_MouseDown;
            _flowPreviewPanel.Controls.Add(preview);
            // This keeps the add icon as the last child. CurrentCameraPreviewsCount subtracts one
            // for the icon, so the panel must hold nothing but previews and the icon.
            _flowPreviewPanel.Controls.SetChildIndex(_addCameraPreviewIcon, _flowPreviewPanel.Controls.Count - 1);
            // This is raised before the description is hidden, the icon is updated and the minimum
            // is reported.
            CameraPreviewAdded.SafeInvoke(this, new CameraPreviewAddedEventArgs(preview));
        }

        private void HideCameraPreviewDescription(CameraPreview preview)
        {
            preview.DescriptionVisible = false;
        }

        private bool IsMaxControlsReached()
        {
            return CurrentCameraPreviewsCount >= MaxCameraPreviewsCount;
        }

        private bool IsMinControlsReached()
        {
            return CurrentCameraPreviewsCount >= MinCameraPreviewsCount;
        }

        private void SetBackColor(bool isFinished)
        {
            BackColor = isFinished ? Color.LightGreen : Color.FromArgb(255, 210, 210);
        }

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            MouseDown.SafeInvoke(this, e);
        }

        public abstract IReadOnlyList<string> ValidateCameraUnit();

        protected abstract bool ValidateDroppedCameraPreview(CameraPreview preview);
    }
}
