using System;
using System.ComponentModel;
using EvraRen.Utilities;

namespace EvraRen.Domain.HwDevices.UsbRelay
{
    /// <summary>
    /// Represents the exception thrown if something does wrong during communication.
    /// </summary>
    public class CommunicationException : Exception
    {
        /// <summary>
        /// The type of error which occurd during communication.
        /// </summary>
        public enum ErrorType
        {
            /// <summary>
            /// Each constructor's message starts with type.GetDescription(). The overloads append
            /// the detail in parentheses, as "&lt;description&gt; (&lt;detail&gt;)", and a null
            /// inner exception gives "Unknown Error" as the detail.
            /// </summary>
            [Description("Send command failed.")]
            SendCommandError,

            [Description("Waiting for command response timeout!")]
            ResponseTimeout,

            [Description("A response error occurred!")]
            ResponseError
        }

        /// <summary>
        /// Initializes a new CommucationException instance.
        /// </summary>
        /// <param name="type">The type of error which occurd during communication.</param>
        public CommunicationException(ErrorType type)
            : base(type.GetDescription())
        {
        }

        /// <summary>
        /// Initializes a new CommunicationException instance.
        /// </summary>
        /// <param name="type">The type of error which occurs during the communication.</param>
        /// <param name="ex">The internal exception.</param>
        public CommunicationException(ErrorType type, Exception ex)
            : base(string.Format("{0} ({1})", type.GetDescription(), ex == null ? "Unknown Error" : ex.Message), ex)
        {
        }

        /// <summary>
        /// Initializes a new CommunicationException instance.
        /// </summary>
        /// <param name="type">The type of error which occurs during the communication.</param>
        /// <param name="message">An addiitional message about the error.</param>
        public CommunicationException(ErrorType type, string message)
            : base(string.Format("{0} ({1})", type.GetDescription(), message))
        {
        }
    }
}
