using System;
using System.Linq;
using System.Windows;
using SpinnakerNET;
using SpinnakerNET.GenApi;
using SpinnakerNET.GUI;
using System.Runtime.ExceptionServices;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// A simple utility class that handles retrieving information from a camera and the last image capture
    /// update the specified <see cref="ImageStreamInformation"/> for display
    /// </summary>
    class StreamInformationTracker
    {

        private ImageInfo _rawImageInfo;

        private ImageStreamInformation _info;

        /// <summary>
        /// Retrieve the current <see cref="ImageStreamInformation"/>
        /// </summary>
        public ImageStreamInformation StreamInfo => _info;

        private double _processedFrameRate = 0;
        private double _displayedFrameRate = 0;
        private double _receivedFrameRate = 0;

        /// <summary>
        /// Construct a new instance of the <see cref="StreamInformationTracker"/> class
        /// </summary>
        public StreamInformationTracker()
        {
            // The same ImageStreamInformation instance is kept for the tracker's lifetime, and
            // every update writes into it in place.
            _info = new ImageStreamInformation();
        }

        /// <summary>
        /// Cache the latest processed, displayed and received frame rates
        /// </summary>
        /// <param name="processedFrameRate">The processed frame rate to output to the UI</param>
        /// <param name="displayedFrameRate">The displayed frame rate to outpu to the UI</param>
        /// <param name="receivedFPS">The received frame rate to output to the UI</param>
        public void UpdateFrameRates(double processedFrameRate, double displayedFrameRate, double receivedFPS)
        {
            // These values are only cached here. They reach _info on the next UpdateInfoData call.
            this._processedFrameRate = processedFrameRate;
            this._displayedFrameRate = displayedFrameRate;
            this._receivedFrameRate = receivedFPS;
        }

        /// <summary>
        /// Update the information tracker with the latest received <see cref="ImageInfo"/>
        /// </summary>
        /// <param name="info">The latest info captured from the image processor</param>
        public void UpdateImageInfo(ImageInfo info)
        {
            // A null reference is stored as given. Until a non-null value arrives,
            // UpdateBasicImageInfoData throws inside its try and returns false.
            _rawImageInfo = info;
        }

        /// <summary>
        /// Cache the latest cursor position information
        /// </summary>
        /// <param name="positionInfo">The position information to be cached</param>
        public void UpdateCursorPositions(string positionInfo, string pixelValue = "")
        {
            // The pixel value defaults to empty, so a call with only a position clears any earlier
            // pixel value.
            _info.CursorPosition = positionInfo;
            _info.PixelValue = pixelValue;
        }

        /// <summary>
        /// Update the zoom level
        /// </summary>
        /// <param name="zoomlevel"></param>
        public void UpdateZoomLevel(string zoomlevel)
        {
            _info.ZoomLevel = zoomlevel;
        }

        /// <summary>
        /// Update the display size
        /// </summary>
        /// <param name="displaysize"></param>
        public void UpdateDisplaySize(string displaysize)
        {
            _info.DisplaySize = displaysize;
        }

        private static string GetPixelFormat(ManagedImage rawImage)
        {
            //Retrieve pixel format and convert to human readable format
            string sPixelFormatName = "Unknown";
            sPixelFormatName = rawImage.PixelFormatName;
            return sPixelFormatName;
        }

        /// <summary>
        /// Collect information from the last image, and the camera itself
        /// </summary>
        /// <param name="camera"></param>
        public bool UpdateInfoData(IManagedCamera camera, bool updateCPUTimestamp)
        {
            // Steps run in a fixed order and stop at the first failure. A false result leaves the
            // fields of later steps holding their previous values while earlier ones are already
            // refreshed.
            if (!UpdateFrameRateData())
            {
                return false;
            }

            // Only this step is optional. When updateCPUTimestamp is false, the previous Seconds
            // and Milliseconds strings stay as they were.
            if (updateCPUTimestamp) // Closing the spinner window can cause exception on this call as it uses .NET properties
            {
                if (!UpdateCPUTimestampData())
                {
                    return false;
                }
            }

            if (!UpdateBasicImageInfoData())
            {
                return false;
            }

            if (!UpdateEmbeddedImageInfoData())
            {
                return false;
            }


            if (!UpdateDiagnosticData(camera))
            {
                return false;
            }

            return true;
        }


        private bool UpdateEmbeddedImageInfoData()
        {
            return true;
        }

        /// <summary>
        /// This attribute lets the bare catch below also receive corrupted-state exceptions. On
        /// .NET Framework 4 and later those are otherwise never delivered to managed catch blocks.
        /// </summary>
        [HandleProcessCorruptedStateExceptions] // Thrown when window is being closed
        private bool UpdateBasicImageInfoData()
        {
            try
            {
                //Update image info data fields
                _info.Width = string.Format("{0}", _rawImageInfo.Width);
                _info.Height = string.Format("{0}", _rawImageInfo.Height);
                _info.PixelFormat = string.Format("{0}", _rawImageInfo.PixelFormat);
                _info.BPP = string.Format("{0}", _rawImageInfo.BPP);
                _info.FrameID = string.Format("{0}", _rawImageInfo.FrameId);
                _info.Timestamp = string.Format("{0}", _rawImageInfo.Timestamp);
            }
            catch
            {
                // If one field throws, every field assigned before it keeps its new value and the
                // rest keep their old ones.
                return false;
            }


            return true;
        }


        private bool UpdateCPUTimestampData()
        {
            //Update CPU timestamp
            try
            {
                // "hh" is the 12-hour clock with no AM/PM marker, so 14:05:09 shows as "02:05:09".
                // Now is read twice, so seconds and milliseconds can come from different instants.
                _info.Seconds = string.Format("{0}", System.DateTime.Now.ToString("yyyy,MM,dd hh:mm:ss"));
                _info.Milliseconds = string.Format("{0:D3}", System.DateTime.Now.Millisecond);
            }
            catch (System.Exception)
            {
                // thrown when window is being closed
            }
            // This step returns true even when formatting threw, so it never stops UpdateInfoData.
            return true;
        }

        private bool UpdateFrameRateData()
        {

            //Update frame rate data fields
            _info.ProcessedFPS = string.Format("{0:0.#} Hz", _processedFrameRate);
            _info.DisplayedFPS = string.Format("{0:0.#} Hz", _displayedFrameRate);
            _info.ReceivedFPS = string.Format("{0:0.#} Hz", _receivedFrameRate);
            return true;
        }

        /// <summary>
        /// Update diagnostic 
        /// </summary>
        private bool UpdateDiagnosticData(IManagedCamera camera)
        {
            if (camera != null)
            {
            }
            else
            {
            }

            return true;
        }
    }
}
