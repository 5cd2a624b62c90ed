/*
 * Sends normalized analog samples to a DigiGaugeControl opened on a serial port, and passes
 * channel calibrations through to it. Output runs between PrepareOutput, which turns the chosen
 * channel indices into a bit mask and starts the controller with a buffer size, and
 * FinalizeOutput, which stops the channels together; between the two, SendValue feeds one sample
 * at a time. Error lists raised by the controller are logged as warnings, but an entry that
 * matches the one already reported at the same position is skipped. The remembered list is cleared
 * at start and at stop, so each run reports its errors afresh.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using log4net;

namespace EvraRen.Domain.Testers
{
    public class DigiGaugeOutput : ICalibratableAnalogOutput
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private DigiGaugeControl _digiGaugeCtrl;
        private List<string> _lastErrors = new List<string>();

        public DigiGaugeOutput(Utilities.InputOutputHelper.ComDataParameters comPortParameters)
        {
            if (comPortParameters == null)
                throw new System.ArgumentNullException();

            this._digiGaugeCtrl = new DigiGaugeControl();
            this._digiGaugeCtrl.OpenDevice(comPortParameters);
            this._digiGaugeCtrl.ErrorReceived += this.DigiGaugeCtrl_ErrorReceived;
        }

        public void SendValue(int channel, double normalizedValue, ulong timestampUs)
        {
            // Each call is wrapped as a one-element batch, and the timestamp is passed on
            // unchanged.
            DigiGaugeSample sample = new DigiGaugeSample() { Channel = channel, NormalizedValue = normalizedValue, TimestampUs = timestampUs };
            var samples = new DigiGaugeSample[1]
            {
                sample
            };
            this._digiGaugeCtrl.SendSamples(samples);
        }

        public void CalibrateChannel(int channelIndex, AnalogCalibrationValue calibValue)
        {
            this._digiGaugeCtrl.CalibrateChannel(channelIndex, calibValue);
        }

        public void Dispose()
        {
            if (this._digiGaugeCtrl != null)
            {
                this._digiGaugeCtrl.ErrorReceived -= this.DigiGaugeCtrl_ErrorReceived;
                this._digiGaugeCtrl.Dispose();
                this._digiGaugeCtrl = null;
            }
        }

        /// <summary>
        /// Prepares the hardware in this class before starting the output
        /// </summary>
        /// <param name="bufferSize">Size of the buffer used for the output</param>
        /// <param name="selectedChannelIndices">List of the used channel indices</param>
        public void PrepareOutput(uint bufferSize, IReadOnlyList<int> selectedChannelIndices)
        {
            // Only indices 0..3 set a bit: others are dropped and duplicates do no harm. For
            // example, {0, 2, 5} gives 1 | 4 = 5 (binary 0101).
            byte selectedChannelsByte = (byte)selectedChannelIndices.Where(ch => ch >= 0 && ch < 4).Aggregate(0, (current, ch) => current | (1 << ch));
            this._lastErrors.Clear();
            this._digiGaugeCtrl.OutputStart(bufferSize, selectedChannelsByte);
        }

        /// <summary>
        /// Finalizes the hardware output
        /// </summary>
        public void FinalizeOutput()
        {
            this._digiGaugeCtrl.OutputStop(DigiGaugeStopMode.Simulatenous);
            this._lastErrors.Clear();
        }

        private void DigiGaugeCtrl_ErrorReceived(object sender, Utilities.InputOutputHelper.MsgReceivedEventArgs<IReadOnlyList<string>> e)
        {
            // Compares entries position by position with the previous list: with previous [A, B]
            // and new [A, C, D], only C and D are logged.
            for (int i = 0; i < e.Message.Count; i++)
            {
                if (i < this._lastErrors.Count)
                {
                    if (e.Message[i] != this._lastErrors[i])
                    {
                        DigiGaugeOutput._log.Warn(e.Message[i]);
                    }
                }
                else
                {
                    DigiGaugeOutput._log.Warn(e.Message[i]);
                }
            }

            // ToList stores a copy, so later changes to the event's list cannot alter the next
            // comparison.
            this._lastErrors = e.Message.ToList();
        }
    }
}
