using System;
using System.Net;

namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    ///     Represents carried Binary commands needed for PointToMultipoint UDP communication.
    /// </summary>
    public class BinaryCommand
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="BinaryCommand" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="count">The count.</param>
        /// <param name="endPoint">The end point.</param>
        /// <param name="isExpectedResponse">Determines whether [is expected response].</param>
        /// <exception cref="ArgumentNullException">message</exception>
        /// <exception cref="ArgumentOutOfRangeException">count</exception>
        public BinaryCommand(byte[] message, int count, IPEndPoint endPoint, Func<byte[], bool> isExpectedResponse)
        {
            // Message must exist because Count is validated against its length.
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            // Count is the number of meaningful bytes in Message. Both 0 and Message.Length are
            // accepted, so a 10-byte array allows counts from 0 to 10.
            if (count < 0 || count > message.Length)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            // The array is stored by reference, so later changes by the caller are visible through
            // Message.
            Message = message;
            Count = count;
            // Neither endPoint nor isExpectedResponse is checked, so either may be null.
            IPEndPoint = endPoint;
            IsExpectedResponse = isExpectedResponse;
        }

        /// <summary>
        ///     Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public byte[] Message { get; private set; }

        /// <summary>
        ///     Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count { get; private set; }

        /// <summary>
        ///     Gets the IP endpoint.
        /// </summary>
        /// <value>The IP endpoint.</value>
        public IPEndPoint IPEndPoint { get; private set; }

        /// <summary>
        ///     Gets the is expected response function.
        /// </summary>
        /// <value>The is expected response function.</value>
        public Func<byte[], bool> IsExpectedResponse { get; private set; }
    }
}
