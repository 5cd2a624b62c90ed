using System;

namespace EvraRen.UI.Wizards.Controls
{
    /// <summary>
    /// Carries a camera imported from files: the image shown as its preview (null for a video) and
    /// the imported files, one path per line.
    /// </summary>
    class NewCameraImportedEventArgs : EventArgs
    {
        public NewCameraImportedEventArgs(string previewFilePath, string imagePath)
        {
            PreviewFilePath = previewFilePath;
            ImagePath = imagePath;
        }

        public string PreviewFilePath { get; private set; }

        public string ImagePath { get; private set; }
    }
}
