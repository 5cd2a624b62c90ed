/*
 * Answers an ASCII command protocol on a serial port whose messages end in \r, \n or \r\n. Each
 * received line is dispatched on its first character: 'C' is answered with "S", 'T' with the
 * current L, Q, A and B values, 'M' raises StartRequested and 'Q' or 'X' raise StopRequested;
 * every line then raises MessageReceived. Callers supply values through the LastValue properties,
 * and each setter also marks its value for sending. The static helpers build the reply line, Open
 * must be called before any messages flow, and Dispose detaches from the port and releases it.
 */
namespace EvraRen.Domain.Testers
{
    using System;
    using System.Globalization;
    using System.Reflection;

    using log4net;

    using EvraRen.Utilities;
    using EvraRen.Utilities.InputOutputHelper;

    /// <summary>
    /// Member order matters: FormatNumbers casts the array index to this type, so indices 0 to 3
    /// map to L, Q, A and B.
    /// </summary>
    public enum RtssNgValueType
    {
        L,
        Q,
        A,
        B
    }

    public class RtssNg : IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IAsciiPointToPointConnection _writer;

        /// <summary>
        /// Values returned on the next 'T' request when their flag is set; a null value is sent as
        /// -999.00000.
        /// </summary>
        private double? _lastValueL;
        private double? _lastValueQ;
        private double? _lastValueA;
        private double? _lastValueB;

        public event EventHandler StartRequested;

        public event EventHandler StopRequested;

        public event EventHandler MessageReceived;

        public RtssNg()
        {
            this._writer = new ComPortAsciiWrapper(true);
            this._writer.MessageReceived += this.Writer_MessageReceived;
        }

        public bool IsOpen => _writer.IsOpen;

        public double? LastValueL
        {
            get
            {
                return this._lastValueL;
            }

            set
            {
                this._lastValueL = value;
                this.SendValueL = true;
            }
        }

        public double? LastValueQ
        {
            get
            {
                return this._lastValueQ;
            }

            set
            {
                this._lastValueQ = value;
                this.SendValueQ = true;
            }
        }

        public double? LastValueA
        {
            get
            {
                return this._lastValueA;
            }

            set
            {
                this._lastValueA = value;
                this.SendValueA = true;
            }
        }

        public double? LastValueB
        {
            get
            {
                return this._lastValueB;
            }

            set
            {
                this._lastValueB = value;
                this.SendValueB = true;
            }
        }

        /// <summary>
        /// Only the matching LastValue setter ever sets these, always to true, and this class never
        /// resets them. Once a value has been assigned it keeps being sent, and if it is later set
        /// to null it is sent as -999.00000.
        /// </summary>
        public bool SendValueL { get; set; }
        public bool SendValueQ { get; set; }
        public bool SendValueA { get; set; }
        public bool SendValueB { get; set; }

        public void Dispose()
        {
            if (this._writer != null)
            {
                this._writer.MessageReceived -= this.Writer_MessageReceived;
                this._writer.Dispose();
                this._writer = null;
            }
        }

        public void Open(ComDataParameters connectionParams)
        {
            this._writer.Open(connectionParams, new[] { "\r", "\n", "\r\n" });
        }

        public void CloseIfAny()
        {
            this._writer.CloseIfAny();
        }

        /// <summary>
        /// Puts the type's letter in front of the formatted number: "0127.15481" with L becomes
        /// "L0127.15481".
        /// </summary>
        internal static string AppendSuffixes(string str, RtssNgValueType type)
        {
            switch (type)
            {
                case RtssNgValueType.L:
                    return "L" + str;
                case RtssNgValueType.Q:
                    return "Q" + str;
                case RtssNgValueType.A:
                    return "A" + str;
                case RtssNgValueType.B:
                    return "B" + str;
                default:
                    throw new InvalidOperationException("Unknown RtssNgValueType!");
            }
        }

        /// <summary>
        /// Builds one reply line from two parallel arrays. Only flagged entries are written, in
        /// index order, each as a letter followed by its number, and the line ends in '\n'; if no
        /// flag is set the result is just "\n". A flagged entry at index 4 or above has no matching
        /// type and throws in AppendSuffixes.
        /// </summary>
        internal static string FormatNumbers(double?[] inputValues, bool[] sendValueFlags)
        {
            if (inputValues.Length != sendValueFlags.Length)
            {
                throw new InvalidOperationException("inputValues.Length and valuesFlags.Length must have the same");
            }

            var result = "";

            for (int i = 0; i < inputValues.Length; i++)
            {
                if (sendValueFlags[i])
                {
                    var strValue = GetValidNumberValue(inputValues[i]);
                    result = result + AppendSuffixes(strValue, (RtssNgValueType) i);
                }
            }

            result = result + '\n';

            return result;
        }

        private static string GetValidNumberValue(double? inputValue)
        {
            string result;
            // Accepts values above -999 up to 9999.99999. The positive format pads to four integer
            // digits and the negative one to three after the sign, so 127.15481 gives "0127.15481"
            // and -14.48 gives "-014.48000". Null, 15000 and -999 itself all give "-999.00000".
            if (inputValue != null && inputValue > -999 && inputValue <= 9999.99999)
            {
                result = $"{inputValue.Value.ToString("0000.00000;-000.00000", CultureInfo.InvariantCulture)}";
            }
            else
            {
                result = "-999.00000";
            }

            return result;
        }

        private void SendMeasuredDataValue()
        {
            double?[] inputValues = new double?[] { this.LastValueL, this.LastValueQ, this.LastValueA, this.LastValueB };
            bool[] sendValueFlags = new bool[] { this.SendValueL, this.SendValueQ, this.SendValueA, this.SendValueB };

            var sendStr = FormatNumbers(inputValues, sendValueFlags);

            this.SendMessage(sendStr);
        }

        private void SendTargetsSetCommand()
        {
            // Send ValueSet command
            var sendStr = "S";

            this.SendMessage(sendStr);
        }

        /// <summary>
        /// Send failures are logged and swallowed, so a broken port does not propagate out of the
        /// message handler that triggered the reply.
        /// </summary>
        private void SendMessage(string str)
        {
            try
            {
                this._writer.SendMessage(str);
            }
            catch (Exception e)
            {
                _log.Error("RtssNg send message failed!", e);
            }
        }

        private void Writer_MessageReceived(object sender, MsgReceivedEventArgs<string> e)
        {
            // 'F' and any character not listed trigger nothing beyond the MessageReceived event
            // below.
            switch (e.Message[0])
            {
                case 'C':
                    this.SendTargetsSetCommand();
                    break;
                case 'M':
                    // Start the test
                    this.StartRequested.SafeInvoke(this);
                    break;
                case 'T':
                    // Send back the measured values
                    this.SendMeasuredDataValue();
                    break;
                case 'Q':
                case 'X':
                    // Stop the test
                    this.StopRequested.SafeInvoke(this);
                    break;
                case 'F':
                    break;
            }

            this.MessageReceived.SafeInvoke(this);
        }
    }
}
