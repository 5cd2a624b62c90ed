using System.IO;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Runs a firmware update of one device and reports its progress, messages and result. The
    /// firmware is written by the camera maker's updater program, which is not on this machine:
    /// the update checks the firmware file and then ends unsuccessful, saying so.
    /// </summary>
    internal class FirmwareUpdateHelper
    {
        public delegate void ProgressEventHandler(string serial, string action, int globalPercent, int currentPercent);
        public delegate void MessageEventHandler(string serial, string message);
        public delegate void UpdateCompletedHandler(bool success, string serial, string result);

        public event ProgressEventHandler ProgressChanged;
        public event MessageEventHandler ReceiveUpdatorMessage;
        public event UpdateCompletedHandler UpdatedCompleted;

        /// <summary>The device to update.</summary>
        public DeviceInformation Info { get; set; }

        /// <summary>The firmware file.</summary>
        public string Path { get; set; }

        public void DoFirmwareUpdate()
        {
            string serial = Info.DeviceID;
            if (ProgressChanged != null)
            {
                ProgressChanged(serial, "Checking firmware file", 0, 0);
            }
            string result;
            if (string.IsNullOrEmpty(Path) || !File.Exists(Path))
            {
                result = string.Format("Firmware file \"{0}\" not found", Path);
            }
            else
            {
                result = "The firmware updater is not available";
            }
            if (ReceiveUpdatorMessage != null)
            {
                ReceiveUpdatorMessage(serial, result);
            }
            if (UpdatedCompleted != null)
            {
                UpdatedCompleted(false, serial, result);
            }
        }
    }
}
