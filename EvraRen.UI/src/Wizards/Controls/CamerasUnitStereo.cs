/*
 * Camera unit for a stereo pair: exactly two camera previews that share one frame size and one
 * imported frame count. A dropped preview goes through ValidateDroppedCameraPreview, which shows
 * one warning and rejects it on the first check that fails. ValidateCameraUnit returns one error
 * while the base unit is not finished and an empty list otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.UI.Base.Services;
using EvraRen.UI.Properties;

namespace EvraRen.UI.Wizards.Controls
{
    internal class CamerasUnitStereo : CamerasUnit
    {
        private const int _minCameraPreviewsCount = 2;
        /// <summary>
        /// Min and max are both 2, so the unit holds exactly one pair.
        /// </summary>
        private const int _maxCameraPreviewsCount = 2;

        public CamerasUnitStereo() : base(_minCameraPreviewsCount, _maxCameraPreviewsCount)
        {
        }

        #region CamerasUnitStereo Members

        public override SceneGroupConfigType Type => SceneGroupConfigType.Stereo;

        public override IReadOnlyList<string> ValidateCameraUnit()
        {
            var errors = new List<string>();
            if (!IsFinished)
            {
                errors.Add(UiStrings.camerasUnitStereoNotFinished);
            }
            
            return errors;
        }

        #endregion

        #region CamerasUnit Members
                
        /// <summary>
        /// Checks run in this order: uniqueness, then frame size, then image count. With an empty
        /// unit the All checks hold, so the first camera is always accepted unless it is a
        /// duplicate. The second camera must then match the first, for example 1280 x 720 against
        /// 1280 x 720.
        /// </summary>
        protected override bool ValidateDroppedCameraPreview(CameraPreview preview)
        {
            if (Contains(preview))
            {
                MessageReporter.ShowWarnMessage(UiStrings.camerasUnitCamerasInPairIsNotUnique, 
                    UI.Base.Properties.UIBaseResources.warningStr);
                return false;
            }

            if (!FrameSizeMatch(preview.MaxCameraFrameSize))
            {
                MessageReporter.ShowWarnMessage(UiStrings.camerasUnitStereoFrameSizeMismatch, 
                    UI.Base.Properties.UIBaseResources.warningStr);
                return false;
            }

            if (!ImportedImagesCountMatch(preview.GetImageCount()))
            {
                MessageReporter.ShowWarnMessage(UiStrings.camerasUnitStereoImportedImageCntMismatch, 
                    UI.Base.Properties.UIBaseResources.warningStr);
                return false;
            }

            return true;
        }

        #endregion

        private bool FrameSizeMatch(System.Drawing.Size size)
        {
            return GetCameraPreviews().All(item => item.MaxCameraFrameSize == size);
        }
        
        private bool ImportedImagesCountMatch(int imageCount)
        {
            // Device cameras count 0 frames, so a device camera cannot pair with an imported file
            // that has frames.
            return GetCameraPreviews().All(item => item.GetImageCount() == imageCount);
        }
    }
}
