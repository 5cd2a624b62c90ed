/*
 * Camera unit holding exactly one preview: passing 1 as both minimum and maximum means the first
 * accepted drop finishes the unit and hides its add icon.
 */
using System.Collections.Generic;
using EvraRen.Domain.DataTypes;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;

namespace EvraRen.UI.Wizards.Controls
{
    internal class CamerasUnitMono : CamerasUnit
    {
        private const int _minCameraPreviewsCount = 1;
        private const int _maxCameraPreviewsCount = 1;

        public override SceneGroupConfigType Type { get { return SceneGroupConfigType.Mono; } }

        public CamerasUnitMono()
            : base(_minCameraPreviewsCount, _maxCameraPreviewsCount)
        {
        }

        public override IReadOnlyList<string> ValidateCameraUnit()
        {
            var problems = new List<string>();

            if (!IsFinished)
            {
                problems.Add(UiStrings.camerasUnitMonoNotFinished);
            }
            return problems;
        }

        /// <summary>
        /// Accepts every drop; once the single slot is filled the base drag-enter handler already
        /// sets no drop effect.
        /// </summary>
        protected override bool ValidateDroppedCameraPreview(CameraPreview preview) { return true; }
    }
}
