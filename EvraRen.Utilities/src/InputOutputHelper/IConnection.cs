using System;
using System.Net;

namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    /// Receives the text that goes in and out of a connection.
    /// </summary>
    public interface ILoggableIO
    {
        void LogInput(string input);
        void LogOutput(string output);
    }

    public interface IConnection : IDisposable
    {
        bool IsOpen { get; }
        void CloseIfAny();
        void SetLogger(ILoggableIO logger = null);
    }

    /// <summary>
    /// Text messages to and from one device, split at the given delimiters.
    /// </summary>
    public interface IAsciiPointToPointConnection : IConnection
    {
        event EventHandler<MsgReceivedEventArgs<string>> MessageReceived;
        void Open(DigitalConnectionParameters connectionParams, params string[] receivedMessageDelimiter);
        void SendMessage(string message);
    }

    /// <summary>
    /// Bytes to and from one device.
    /// </summary>
    public interface IBinaryPointToPointConnection : IConnection
    {
        event EventHandler<MsgReceivedEventArgs<byte>> ByteReceived;
        void Open(DigitalConnectionParameters connectionParams);
        void SendMessage(byte[] buffer, int count);
    }

    /// <summary>
    /// Datagrams to and from several end points.
    /// </summary>
    public interface IBinaryPointToMultipointConnection : IDisposable
    {
        event EventHandler<PointToMultipointMsgReceivedEventArgs<byte[]>> BytesReceived;
        bool IsOpen { get; }
        void Open(DigitalConnectionParameters connectionParams);
        void SendMessage(byte[] buffer, int count, IPEndPoint endPoint);
        void CloseIfAny();
    }
}
