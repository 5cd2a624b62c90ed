using System.ComponentModel;

namespace EvraRen.Utilities.InputOutputHelper
{
    // The numbers equal those of System.IO.Ports, to which the values are cast.

    public enum DataBitsDescribed
    {
        [Description("5")] Five = 5,
        [Description("6")] Six = 6,
        [Description("7")] Seven = 7,
        [Description("8")] Eight = 8
    }

    public enum ParityDescribed
    {
        [LocalizedDescription("comPortParityNoneDesc")] None = 0,
        [LocalizedDescription("comPortParityOddDesc")] Odd = 1,
        [LocalizedDescription("comPortParityEvenDesc")] Even = 2,
        [LocalizedDescription("comPortParityMarkDesc")] Mark = 3,
        [LocalizedDescription("comPortParitySpaceDesc")] Space = 4
    }

    public enum StopBitsDescribed
    {
        [Description("None")] None = 0,
        [Description("1")] One = 1,
        [Description("2")] Two = 2,
        [Description("1.5")] OnePointFive = 3
    }

    public enum HandshakeDescribed
    {
        [LocalizedDescription("comPortHandshakeNoneDesc")] None = 0,
        [LocalizedDescription("comPortHandshakeXOnXOffDesc")] XOnXOff = 1,
        [LocalizedDescription("comPortHandshakeRequestToSendDesc")] RequestToSend = 2,
        [LocalizedDescription("comPortHandshakeRequestToSendXOnXOffDesc")] RequestToSendXOnXOff = 3
    }
}
