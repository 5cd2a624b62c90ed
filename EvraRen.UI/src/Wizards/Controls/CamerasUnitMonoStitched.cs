/*
 * Camera unit for a stitched mono scene group that takes two or more camera previews. All previews
 * must share one frame size and one imported frame count. A dropped preview goes through
 * ValidateDroppedCameraPreview, which shows one warning and rejects it on the first check that
 * fails. ValidateCameraUnit returns one error while the base unit is not finished and an empty
 * list otherwise.
 */
using EvraRen.UI.Properties;
using EvraRen.UI.Base.Services;
using System.Collections.Generic;
using EvraRen.Domain.DataTypes;
using System.Linq;

namespace EvraRen.UI.Wizards.Controls
{
    internal class CamerasUnitMonoStitched : CamerasUnit
    {
        private const int _minCameraPreviewsCount = 2;
        /// <summary>
        /// int.MaxValue leaves the number of previews effectively unbounded.
        /// </summary>
        private const int _maxCameraPreviewsCount = int.MaxValue;

        public CamerasUnitMonoStitched() : base(_minCameraPreviewsCount, _maxCameraPreviewsCount)
        {
        }

        #region CamerasUnitMonoStitched Members

        public override SceneGroupConfigType Type => SceneGroupConfigType.StitchedMono;

        public override IReadOnlyList<string> ValidateCameraUnit()
        {
            var errors = new List<string>();
            if (!IsFinished)
            {
                errors.Add(UiStrings.camerasUnitMonoStitchedNotFinished);
            }

            return errors;
        }

        #endregion

        #region CamerasUnit Members

        /// <summary>
        /// Checks run in this order: uniqueness, then frame size, then image count. With an empty
        /// unit the All checks hold, so the first preview is accepted. If 640 x 480 previews are
        /// already present, an 800 x 600 one is refused.
        /// </summary>
        protected override bool ValidateDroppedCameraPreview(CameraPreview preview)
        {
            if (Contains(preview))
            {
                MessageReporter.ShowWarnMessage(UiStrings.camerasUnitMonoStitchedNotUnique,
                    UI.Base.Properties.UIBaseResources.warningStr);
                return false;
            }

            if (!FrameSizeMatch(preview.MaxCameraFrameSize))
            {
                MessageReporter.ShowWarnMessage(UiStrings.camerasUnitMonoStitchedFrameSizeMismatch,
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
            // Device cameras count 0 frames, so they match each other but not imported files that
            // have frames.
            return GetCameraPreviews().All(item => item.GetImageCount() == imageCount);
        }
    }
}
