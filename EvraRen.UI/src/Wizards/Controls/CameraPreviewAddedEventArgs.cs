/*
 * Carries the CameraPreview that was added, for handlers that need the new preview.
 */
using System;

namespace EvraRen.UI.Wizards.Controls
{
    class CameraPreviewAddedEventArgs : EventArgs
    {
        public CameraPreviewAddedEventArgs(CameraPreview preview)
        {
            CameraPreview = preview;
        }

        public CameraPreview CameraPreview { get; private set; }
    }
}
