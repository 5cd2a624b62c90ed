/*
 * Holds the outcome of parsing relay response bytes, created only through three factories:
 * finished with response and command, still parsing with nothing, or error with a message.
 */
namespace EvraRen.Domain.HwDevices.UsbRelay
{
    internal class UsbParserResult
    {
        internal enum ParserState
        {
            Finished = 0,
            Parsing = 1,
            Error = 2
        }

        /// <summary>
        /// Error defaults to an empty string and Command to None, so only error results carry text
        /// and parsing results carry no command.
        /// </summary>
        private UsbParserResult(ParserState state, byte[] response, UsbRelayCommand cmd = UsbRelayCommand.None, string error = "")
        {
            State = state;
            Response = response;
            Error = error;
            Command = cmd;
        }

        internal ParserState State { get; private set; }

        internal string Error { get; private set; }

        /// <summary>
        /// Null for parsing and error results.
        /// </summary>
        internal byte[] Response { get; private set; }

        internal UsbRelayCommand Command { get; private set; }

        internal static UsbParserResult GetFinisedResult(byte[] response, UsbRelayCommand cmd)
        {
            return new UsbParserResult(ParserState.Finished, response, cmd);
        }

        internal static UsbParserResult GetParsingResult()
        {
            return new UsbParserResult(ParserState.Parsing, null); 
        }

        internal static UsbParserResult GetErrorResult(string err, UsbRelayCommand cmd = UsbRelayCommand.None)
        {
            return new UsbParserResult(ParserState.Error, null, cmd, err);
        }
    }
}
