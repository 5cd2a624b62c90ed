using System;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Arguments for an event containing a message string.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor, taking the message.
        /// </summary>
        /// <param name="msg">The message to include in this event.</param>
        public MessageEventArgs(string msg)
        {
            // The message is stored as given, with no null or empty check; the private setter
            // means it is fixed after construction.
            Message = msg;
        }

        /// <summary>
        /// A message string.
        /// </summary>
        public string Message { get; private set; }
    }
}
