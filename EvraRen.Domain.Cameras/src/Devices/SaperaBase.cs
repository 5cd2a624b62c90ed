/*
 * Holds the Sapera plumbing shared by camera and frame-grabber devices. It routes library errors
 * to the log instead of popups, builds a 32-frame Mono8 buffer sized to the current AOI together
 * with a subclass-made transfer, and turns each end-of-frame notification into a frame event with
 * PC and optional camera timestamps. Subclasses set `_location`, supply `CreateTransfer` and
 * `CameraTimestampSupported`, and call `InitializeBufferAndTransfer` only after their AOI is
 * known. Start and stop map to grab and freeze on the shared transfer.
 */
#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using DALSA.SaperaLT.SapClassBasic;
using log4net;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

#endregion

namespace EvraRen.Domain.Cameras.Devices
{
    internal abstract class SaperaBase : CameraBase
    {
        #region Constructors

        /// <summary>
        /// Turns off the library's own status display; errors reach the log through the static
        /// Error event.
        /// </summary>
        protected SaperaBase()
        {
            SapManager.DisplayStatusMode = SapManager.StatusMode.NoDisplay;
            SapManager.Error += SapManager_Error;
        }

        #endregion

        #region CameraBase Members

        public override void CloseCamera()
        {
            ReleaseBufferAndTransfer();

            IsOpen = false;
        }

        /// <summary>
        /// IsRunning is set before grabbing, so the first end-of-frame notifications pass the
        /// running check in the handler.
        /// </summary>
        protected override void OnRequestStart()
        {
            IsRunning = true;
            _transfer.Grab();
        }

        protected override void OnRequestStop()
        {
            // Waits up to 2000 ms for the frozen transfer to finish, then aborts it before
            // IsRunning is cleared.
            _transfer.Freeze();

            if (!_transfer.Wait(2000))
                _transfer.Abort();

            IsRunning = false;
        }

        /// <summary>
        /// Closes first when open, so buffer and transfer are released before the location is
        /// disposed.
        /// </summary>
        protected override void Release()
        {
            if (IsOpen)
                CloseCamera();
            if (_location != null)
            {
                _location.Dispose();
                _location = null;
            }
        }

        #endregion

        #region Protected Members

        protected abstract SapTransfer CreateTransfer(SapBuffer buffer);

        protected SapLocation _location;
        protected SapBuffer _buffer;

        protected void InitializeBufferAndTransfer()
        {
            // Sized from `AOI`, so the subclass must have its AOI current before this call.
            _buffer = new SapBufferWithTrash(BufferCount, AOI.Width, AOI.Height, SapFormat.Mono8, (SapBuffer.MemoryType)BufferCount);
            if (!_buffer.Create())
                throw new InvalidOperationException("Error during SapBuffer creation!");

            _transfer = CreateTransfer(_buffer);
            // Notifies once per completed frame and stamps it with a microsecond counter, which
            // the handler converts to seconds.
            _transfer.Pairs[0].EventType = SapXferPair.XferEventType.EndOfFrame;
            _transfer.Pairs[0].CounterStampTimeBase = SapXferPair.XferCounterStampTimeBase.Us;
            _transfer.XferNotify += SapTransfer_XferNotify;
            // The handler is attached before `Create`.
            if (!_transfer.Create())
                throw new InvalidOperationException("Error during SapTransfer creation!");
        }

        /// <summary>
        /// The transfer is torn down before the buffer it writes into. Null checks make repeated
        /// calls harmless.
        /// </summary>
        protected void ReleaseBufferAndTransfer()
        {
            if (_transfer != null)
            {
                if (_transfer.Initialized)
                    _transfer.Destroy();
                ((SapManager)_transfer).Dispose();
                _transfer = null;
            }

            if (_buffer != null)
            {
                if (_buffer.Initialized)
                    _buffer.Destroy();
                ((SapManager)_buffer).Dispose();
                _buffer = null;
            }
        }

        protected abstract bool CameraTimestampSupported { get; }

        #endregion

        #region Private Members

        private const int BufferCount = 32; // frame queue count

        private SapTransfer _transfer;
        /// <summary>
        /// Incremented for every notification, including discarded ones, and never reset, so frame
        /// numbers keep rising across stops and reopens.
        /// </summary>
        private int _frameCount;

        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        [SuppressMessage("ReSharper", "AccessToStaticMemberViaDerivedType")]
        private void SapTransfer_XferNotify(object sender, SapXferNotifyEventArgs args)
        {
            double notifyTime = PerfCounter.Instance.Seconds;
            double? cameraTime = null;
            DateTime pcTime = DateTime.Now;
            ++_frameCount;

            // Transfer can be in a running or in a frozen state, if it is frozen there is no need to wait for 
            // all incoming buffers to arrive, just discard them
            if (!IsRunning)
                return;

            if (CameraTimestampSupported)
                cameraTime = _buffer.CounterStamp / 1000000.0;
            CameraFrameInfo frame = new CameraFrameInfo(_frameCount, pcTime, notifyTime, cameraTime);

            // Mono8 uses one byte per pixel, so 640 x 480 copies 307,200 bytes. The counted
            // reference is released after the event handlers return.
            using (CountedRef<CameraFrameData> frameData = CameraFrameData.CreateCountedRef(AOI.Width, AOI.Height, false))
            {
                IntPtr address;
                _buffer.GetAddress(out address);
                Marshal.Copy(address, frameData.Value.Data, 0, AOI.Width * AOI.Height);
                FireNewFrameEvent(new CameraSingleFrameEventArgs(frame, frameData));
            }
        }

        private void SapManager_Error(object sender, SapErrorEventArgs e)
        {
            _log.Warn(string.Format("Sapera error - Code: {0}, Message: {1}", e.Code, e.Message));
        }

        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
