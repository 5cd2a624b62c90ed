/*
 * Rebuilds frames that one Evercam camera sends as image packets, in two modes that must not
 * overlap. In live mode, StartGrab runs DoRunnerJob in the background, which asks the camera for
 * frame 0 about every 40 ms. RetrieveFrame instead asks synchronously for one recorded frame and
 * tries up to three times. Both paths call PrepareForNextFrame, then Evercam.Play, then wait on
 * _manualResetEvent. Meanwhile Evercam_MessageReceived checks the packet numbering, copies rows
 * into CurrentFrameData and sets the event on the final packet. A complete frame is also announced
 * through ReportIdentifiedProgress.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using EvraRen.Utilities;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    /// <summary>
    /// Retrieves frames from Evercam camera in a background task
    /// </summary>
    internal class EvercamCameraGrabber : BackgroundRunner
    {
        #region constants

        private const int FrameRefreshMs = 40;

        private const int FrameRecievedTimeoutMs = 2000;

        private const int RetrieveFrameAttempts = 3;

        private const int LinesPerPacket = 4;

        /// <summary>
        /// a packet contains one or four rows of data, preceded by header of 8 bytes:
        /// byte 0      command number
        /// byte 1      2:EVERCAM_CAMERA_SENSORTYPE mono, 3:EVERCAM_CAMERA_SENSORTYPE color
        /// byte 2      FPN correction ON/OFF (1/0)
        /// byte 3      4 lines mode ON/OFF (1/0)
        /// byte 4-7    packet number
        /// </summary>
        private const int ImagePacketHeaderSize = 8;

        #endregion constants

        #region fields

        private readonly Stopwatch _frameRefreshStopwatch = new Stopwatch();

        private readonly IPEndPoint _cameraEndPoint;

        /// <summary>
        /// Starts unset. PrepareForNextFrame resets it before each request, and the message handler
        /// sets it on the last packet of a frame.
        /// </summary>
        private readonly ManualResetEvent _manualResetEvent =
            new ManualResetEvent(initialState: false);

        private int _frameHeight;

        private int _frameWidth;

        private bool _prevPacketLost;

        private int _prevPacketNumber;

        #endregion fields

        public EvercamCameraGrabber(IPEndPoint cameraEndPoint) :
            base("EvercamCameraGrabber")
        {
            _cameraEndPoint = cameraEndPoint;
            _frameRefreshStopwatch.Start();
            Evercam.MessageReceived += Evercam_MessageReceived;
        }

        /// <summary>
        /// One buffer shared by both modes and overwritten in place by each frame, so callers
        /// holding it see later frames.
        /// </summary>
        public byte[] CurrentFrameData { get; private set; }

        public void StartGrab(int frameWidth, int frameHeight)
        {
            if (IsTaskRunning)
            {
                throw new InvalidOperationException("Grabbing is already running.");
            }
            InitializeFrameData(frameWidth, frameHeight);

            StartAsync();
        }

        /// <summary>
        /// Retrieves frame from Evercam camera.
        /// NOTE That grabber cannot be started when this method runs,
        /// otherwise frames will not retrieved correctly.
        /// </summary>
        /// <param name="frameNumber"></param>
        /// <param name="frameWidth"></param>
        /// <param name="frameHeight"></param>
        /// <returns>data in uint8 pixel format</returns>
        public byte[] RetrieveFrame(int frameNumber, int frameWidth, int frameHeight)
        {
            if (IsTaskRunning)
            {
                throw new InvalidOperationException("Frame cannot be retrieve when grabber is running.");
            }

            InitializeFrameData(frameWidth, frameHeight);

            for (int frameRetrieveAttempt = 0; 
                frameRetrieveAttempt < RetrieveFrameAttempts; 
                frameRetrieveAttempt++)
            {
                PrepareForNextFrame();
                Evercam.Play(frameNumber, _cameraEndPoint);
                // Success needs both the final packet and an unbroken packet sequence. A gap or a
                // 2 s timeout moves on to the next attempt, so a failed retrieval can take about 6
                // s before it returns null.
                if (_manualResetEvent.WaitOne(FrameRecievedTimeoutMs) && !_prevPacketLost)
                {
                    return CurrentFrameData;
                }
            }

            return null;
        }

        private void InitializeFrameData(int frameWidth, int frameHeight)
        {
            if (frameWidth != _frameWidth || frameHeight != _frameHeight)
            {
                _frameWidth = frameWidth;
                _frameHeight = frameHeight;
                CurrentFrameData = new byte[_frameWidth * _frameHeight];
            }
        }

        public void StopGrab()
        {
            if (!IsTaskRunning)
            {
                throw new InvalidOperationException("Grabbing is already stopped.");
            }

            InterruptJob();
            // DoRunnerJob may be inside a wait of up to 2 s, so this loop can block for that long.
            while (IsTaskRunning) // give time for thread to self terminate
            {
                Thread.Sleep(10);
            }
        }

        protected override void DoRunnerJob()
        {
            while (!_interruptRequested)
            {
                if (_frameRefreshStopwatch.ElapsedMilliseconds >= FrameRefreshMs)
                {
                    PrepareForNextFrame();
                    Evercam.Play(0, _cameraEndPoint);
                    // The next request goes out 40 ms after this one or as soon as the wait below
                    // ends, whichever comes later.
                    _frameRefreshStopwatch.Restart();
                    // The wait result is ignored: an incomplete frame is simply replaced by the
                    // next request.
                    _manualResetEvent.WaitOne(FrameRecievedTimeoutMs);
                }
            }
        }

        private void PrepareForNextFrame()
        {
            _prevPacketNumber = 0;
            _prevPacketLost = false;
            _manualResetEvent.Reset();
        }

        private void Evercam_MessageReceived(object sender, PointToMultipointMsgReceivedEventArgs<byte[]> e)
        {
            if (!e.RemoteEndPoint.Equals(_cameraEndPoint) || _interruptRequested)
                return;

            byte[] message = e.Message;
            if (message.Length >= ImagePacketHeaderSize && message[0] == 12) // send image packet command number = 12
            {
                // Only header byte 7 is taken as the packet number; for an 864-row frame the
                // numbers run from 1 to 216.
                int packetNumber = message[7];
                // Any packet that is not the previous number plus one, for example 7 after 5,
                // marks the frame as lost until the next PrepareForNextFrame.
                if (!_prevPacketLost && packetNumber - _prevPacketNumber != 1)
                {
                    _prevPacketLost = true;
                }
                if (!_prevPacketLost)
                {
                    // Each of the four lines writes a different frame row, so the parallel copies
                    // never touch the same bytes.
                    Parallel.For(0, LinesPerPacket, line => CopyImageLine(message, packetNumber, line));
                }

                if (packetNumber == _frameHeight / LinesPerPacket)
                {
                    if (!_prevPacketLost)
                    {
                        ReportIdentifiedProgress(0);
                    }
                    // Set even for a lost frame so the waiter wakes at once; RetrieveFrame then
                    // rejects the frame through _prevPacketLost.
                    _manualResetEvent.Set();
                }

                _prevPacketNumber = packetNumber;
            }
        }

        private void CopyImageLine(IReadOnlyList<byte> imagePacket, int packetNumber, int lineOffset)
        {
            int frameRow = (packetNumber - 1) * LinesPerPacket + lineOffset;
            if (frameRow < 0 || frameRow >= _frameHeight)
            {
                return;
            }

            int packetRowOffset = _frameWidth * frameRow;
            int packetDataEnd = Math.Min(imagePacket.Count, ImagePacketHeaderSize + _frameWidth * LinesPerPacket);
            for (int imagePacketIndex = ImagePacketHeaderSize + lineOffset; 
                imagePacketIndex < packetDataEnd; 
                imagePacketIndex += LinesPerPacket) // pixels of same column
            {
                int frameIndex = (imagePacketIndex - ImagePacketHeaderSize)/LinesPerPacket;
                CurrentFrameData[packetRowOffset + frameIndex] = imagePacket[imagePacketIndex];
            }
        }
    } //EvercamCameraGrabber
}
