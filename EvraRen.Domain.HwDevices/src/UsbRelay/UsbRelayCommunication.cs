/*
 * Runs a blocking request and response exchange with the relay over a byte connection. OpenDevice
 * opens the port, subscribes to incoming bytes and at once asks the device for its info, releasing
 * everything again if that fails. Each command goes through SendCommand, which installs a
 * TaskCompletionSource, writes the raw bytes and blocks until IoWrapper_MessageReceived completes
 * it or TimeoutMs passes. IoWrapper_MessageReceived feeds the parser one byte at a time and
 * completes the task with a finished or error result. The shared task source both carries the
 * response and marks a command as in flight, and it is cleared in finally so the next caller can
 * proceed.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Domain.HwDevices.UsbRelay
{
    internal class UsbRelayCommunication
    {
        private readonly IUsbRelayParser _parser;
        private IBinaryPointToPointConnection _ioWrapper;
        /// <summary>
        /// Non-null only while a command waits for its response; it doubles as the busy flag that
        /// SendCommand polls.
        /// </summary>
        private TaskCompletionSource<UsbParserResult> _parserResponseTaskSource;

        public UsbRelayCommunication(IUsbRelayParser parser, int timeoutMs)
        {
            _parser = parser;
            TimeoutMs = timeoutMs;
        }

        public bool IsOpen
        {
            get { return _ioWrapper != null && _ioWrapper.IsOpen; }
        }

        public int TimeoutMs { get; set; }
        public UsbRelayDeviceInfo DeviceInfo { get; private set; }

        public void OpenDevice(ComDataParameters connectionParams)
        {
            // Clearing first also sets DeviceInfo to null, so a value from an earlier open cannot
            // hide a failure in the finally check below.
            ReleaseDeviceIfAny();

            _ioWrapper = new ComPortBinaryWrapper();
            _ioWrapper.Open(connectionParams);
            // Subscribing before GetDeviceInfo is required, because that call blocks until the
            // handler delivers the reply.
            _ioWrapper.ByteReceived += IoWrapper_MessageReceived;

            try
            {
                string deviceInfoText = GetDeviceInfo();
                DeviceInfo = UsbRelayDeviceInfo.Create(deviceInfoText);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Open USB relay failed.", e);
            }
            finally
            {
                // DeviceInfo stays null when the info request or its parsing threw, so the port is
                // disposed and the parser reset before the wrapped exception leaves.
                if (DeviceInfo == null)
                {
                    ReleaseDeviceIfAny();
                }
            }
        }

        public void ReleaseDeviceIfAny()
        {
            if (_ioWrapper != null)
            {
                _ioWrapper.Dispose();
                _ioWrapper = null;
            }

            _parser.Reset();
            DeviceInfo = null;
        }

        public void SetStateToAllOutputs(bool active)
        {
            // Needs a successful OpenDevice, because the command is built with the output count
            // taken from DeviceInfo.
            var cmd = new UsbRelaySetOutputStateCmd(DeviceInfo.NumberOfOutputs, active);
            SendCommand(cmd);
        }

        public bool GetStateOfAllOutputs()
        {
            var cmd = new UsbRelayGetOutputStateCmd();
            var result = SendCommand(cmd);

            bool active = true;
            int sumValue = 0;

            // Response bytes are combined least significant first, for example [0x05, 0x01] gives
            // 0x105.
            for (int i = 0; i < result.Response.Length; i++)
            {
                sumValue += (int) result.Response[i] << (8*i);
            }

            // All outputs must be on for true: with 0x105 and three outputs, bit 0 is 1 but bit 1
            // is 0, so the result is false.
            for (int i = 0; i < DeviceInfo.NumberOfOutputs; i++)
            {
                active &= ((sumValue >> i) & 0x1) == 1;
            }

            return active;
        }

        private string GetDeviceInfo()
        {
            var cmd = new UsbRelayDeviceInfoCmd();
            var result = SendCommand(cmd);

            return Encoding.Default.GetString(result.Response);
        }

        private UsbParserResult SendCommand(IUsbRelayCommand cmd)
        {
            // Waits in 20 ms steps while another command is still in flight.
            while (_parserResponseTaskSource != null)
            {
                Thread.Sleep(20);
            }

            _parserResponseTaskSource = new TaskCompletionSource<UsbParserResult>();
            try
            {
                SendCommand(cmd.GetRawData());

                var result = WaitForResponse();

                // Rejects a valid frame that answers a different command than the one just sent.
                if (!cmd.CompareSignature(result))
                {
                    throw new CommunicationException(CommunicationException.ErrorType.ResponseError,
                        "Response signature mismatch.");
                }

                return result;
            }
            finally
            {
                // Runs on success, timeout and error alike, so a failed command does not block
                // later ones.
                _parserResponseTaskSource = null;
            }
        }

        private UsbParserResult WaitForResponse()
        {
            // A false return means the timeout passed and becomes ResponseTimeout; a parser error
            // text becomes ResponseError.
            if (_parserResponseTaskSource.Task.Wait(TimeoutMs))
            {
                var result = _parserResponseTaskSource.Task.Result;

                if (!string.IsNullOrEmpty(result.Error))
                {
                    throw new CommunicationException(CommunicationException.ErrorType.ResponseError, result.Error);
                }

                return result;
            }

            throw new CommunicationException(CommunicationException.ErrorType.ResponseTimeout);
        }

        private void SendCommand(byte[] cmdData)
        {
            try
            {
                _ioWrapper.SendMessage(cmdData, cmdData.Length);
            }
            catch (Exception e)
            {
                throw new CommunicationException(CommunicationException.ErrorType.SendCommandError, e);
            }
        }

        /// <summary>
        /// Runs for each received byte; results still in the parsing state are ignored, and
        /// finished frames that arrive with no command pending are dropped.
        /// </summary>
        private void IoWrapper_MessageReceived(object sender, MsgReceivedEventArgs<byte> e)
        {
            var result = _parser.ParseData(e.Message);

            switch (result.State)
            {
                case UsbParserResult.ParserState.Finished:
                case UsbParserResult.ParserState.Error:
                    // A local copy is taken because SendCommand may set the field to null at the
                    // same time; TrySetResult ignores a second completion.
                    var taskSource = _parserResponseTaskSource;
                    if (taskSource != null)
                    {
                        taskSource.TrySetResult(result);
                    }
                    break;
            }
        }
    }
}
