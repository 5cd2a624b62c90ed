/*
 * Shows one camera source in a wizard as a grayscale frame image with a caption. A preview is
 * built from a device camera's info, from an imported image or video file list, or as a copy of
 * another preview. SetImage draws each incoming frame into one reused bitmap that the picture box
 * displays. Mouse-downs on the inner controls are re-raised as this control's own MouseDown, and
 * Dispose frees whatever image the picture box holds at that time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.Domain.Cameras;
using EvraRen.UI.Controls;
using EvraRen.Utilities;

namespace EvraRen.UI.Wizards.Controls
{
    public partial class CameraPreview : UserControl
    {
        /// <summary>
        /// Created lazily by the first SetImage and reused for later frames of the same size; a
        /// frame of another size replaces it.
        /// </summary>
        private Bitmap _grayscaleBitmap;

        /// <summary>
        /// Shared setup for the public constructors. Each control returned by GetAllChildControls
        /// forwards its MouseDown, so a press anywhere on the preview raises this control's
        /// MouseDown event.
        /// </summary>
        private CameraPreview(Size maxFrameSize, int cameraIndex)
        {
            InitializeComponent();

            MaxCameraFrameSize = maxFrameSize;
            CameraIndex = cameraIndex;
                    
            this.GetAllChildControls().ForEach(ctrl => ctrl.MouseDown += Subcontrol_MouseDown);
        }

        public CameraPreview(DeviceCameraInfo cameraInfo, Size maxFrameSize, int cameraIndex) 
            : this(maxFrameSize, cameraIndex)
        {
            DeviceCameraInfo = cameraInfo;

            // An unavailable device camera leaves the control disabled, and its caption shows the
            // unavailable text instead of a frame size.
            Enabled = cameraInfo.IsAvailable;

            if (cameraInfo.IsAvailable)
            {
                SetDescription(cameraInfo.CameraName, MaxCameraFrameSize);
            }
            else 
            {
                SetDescription(cameraInfo.CameraName);
            }
        }

        public CameraPreview(string importedImageOrVideoFile, Size maxFrameSize, int cameraIndex) 
            : this(maxFrameSize, cameraIndex)
        {
            ImportedImageOrVideoFile = importedImageOrVideoFile;

            // Imported sources are named by index: index 3 gives the importedCamera string
            // followed by " 3". The caption also carries the frame count from GetImageCount.
            var name = string.Format("{0} {1}", Properties.UiStrings.importedCamera, cameraIndex);
            SetDescription(name, MaxCameraFrameSize, GetImageCount());
        }
        
        public CameraPreview(CameraPreview source)
            : this(source.MaxCameraFrameSize, source.CameraIndex)
        {
            DeviceCameraInfo = source.DeviceCameraInfo;
            ImportedImageOrVideoFile = source.ImportedImageOrVideoFile;

            if (source._grayscaleBitmap != null)
            {
                // The bitmap is cloned rather than shared, so each preview owns the image that its
                // own Dispose frees.
                _grayscaleBitmap = (Bitmap)source._grayscaleBitmap.Clone();

                _pictureBox.Image = _grayscaleBitmap;
            }

            _description.Text = source._description.Text;
        }

        public DeviceCameraInfo DeviceCameraInfo { get; private set; }

        public string ImportedImageOrVideoFile { get; private set; }

        public Size MaxCameraFrameSize { get; private set; }

        public int CameraIndex { get; private set; }

        public bool IsEssential 
        { 
            // Previews without device info, such as imported files, always read as essential, and
            // setting the property has no effect on them.
            get => DeviceCameraInfo == null || DeviceCameraInfo.IsEssential;
            set
            {
                if (DeviceCameraInfo != null)
                {
                    DeviceCameraInfo.IsEssential = value;
                }
            }
        }

        public bool DescriptionVisible
        {
            get => _description.Visible;
            set
            {
                _description.Visible = value;
            }
        }

        private void SetDescription(string cameraName)
        {
            _description.Text = string.Format("{0} \n({1})", cameraName, Properties.UiStrings.unavailableStr);
        }

        private void SetDescription(string cameraName, Size maxFrameSize)
        {
            _description.Text = string.Format("{0} \n({1} x {2})", cameraName, maxFrameSize.Width, maxFrameSize.Height);
        }

        private void SetDescription(string cameraName, Size maxFrameSize, int imageCount)
        {
            _description.Text = string.Format("{0} \n{1} {2} ({3} x {4})", cameraName,
                imageCount, Properties.UiStrings.framesStr, maxFrameSize.Width, maxFrameSize.Height);
        }

        /// <summary>
        /// Counts the non-empty lines of ImportedImageOrVideoFile. For example, two paths joined
        /// and ended by Environment.NewLine give 2. Device cameras have no file and give 0; the
        /// camera units compare this count when a preview is dropped.
        /// </summary>
        public int GetImageCount()
        {
            if (string.IsNullOrEmpty(ImportedImageOrVideoFile))
            {
                return 0;
            }

            var separators = new string[] {Environment.NewLine};
            return ImportedImageOrVideoFile.Split(separators, StringSplitOptions.RemoveEmptyEntries).Length;
        }
        
        public void SetImage(CameraFrameData cameraFrameData)
        {
            if (cameraFrameData == null)
            {
                return;
            }

            // A new bitmap is made only on the first frame or when the frame size changes.
            // Otherwise the existing bitmap is overwritten in place.
            if (_grayscaleBitmap == null
                || _grayscaleBitmap.Width != cameraFrameData.Width
                || _grayscaleBitmap.Height != cameraFrameData.Height)
            {
                if (_grayscaleBitmap != null)
                {
                    // The picture box is detached before the old bitmap is disposed, so it never
                    // holds a disposed image.
                    _pictureBox.Image = null;
                    _grayscaleBitmap.Dispose();
                }

                _grayscaleBitmap = CameraFrameData.CreateBitmap(cameraFrameData.Width, cameraFrameData.Height);
            }
            
            // Only the width is passed; the bitmap above always matches the size of this frame.
            CameraFrameData.CopyDataToBitmap(cameraFrameData.Width, cameraFrameData.Data, _grayscaleBitmap);
            _pictureBox.Image = _grayscaleBitmap;
        }

        private void Subcontrol_MouseDown(object sender, MouseEventArgs e)
        {
            MouseDown.SafeInvoke(this, e);
        }

        /// <summary>
        /// Hides Control.MouseDown and is raised only through Subcontrol_MouseDown. Handlers must
        /// subscribe through a CameraPreview reference to receive child presses.
        /// </summary>
        public new event EventHandler<MouseEventArgs> MouseDown;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // After a frame has been shown, this image is _grayscaleBitmap, so disposing it
                // also releases the frame bitmap.
                if (_pictureBox.Image != null)
                {
                    _pictureBox.Image.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
