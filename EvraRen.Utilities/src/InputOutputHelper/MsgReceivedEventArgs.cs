using System;
using System.Net;

// ReSharper disable once CheckNamespace
namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    ///     Represents carried message that was received from target.
    /// </summary>
    /// <typeparam name="T">Carried type.</typeparam>
    public class MsgReceivedEventArgs<T> : EventArgs
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MsgReceivedEventArgs{T}" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public MsgReceivedEventArgs(T message)
        {
            // Stored as given with no check, so for a reference type T the message may be null.
            Message = message;
        }

        /// <summary>
        ///     Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public T Message { get; private set; }
    }

    /// <summary>
    ///     Represents carried message that was received from target including address of remote endpoint.
    /// </summary>
    /// <typeparam name="T">Carried type.</typeparam>
    public class PointToMultipointMsgReceivedEventArgs<T> : MsgReceivedEventArgs<T>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="PointToMultipointMsgReceivedEventArgs{T}" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="remoteEndPoint">The remote end point.</param>
        public PointToMultipointMsgReceivedEventArgs(T message, IPEndPoint remoteEndPoint) : base(message)
        {
            // Identifies which peer sent the message when one local endpoint exchanges data with
            // several remote ones. No check is made, so it may be null.
            RemoteEndPoint = remoteEndPoint;
        }

        /// <summary>
        ///     Gets the remote end point.
        /// </summary>
        /// <value>The remote end point.</value>
        public IPEndPoint RemoteEndPoint { get; private set; }
    }
}
