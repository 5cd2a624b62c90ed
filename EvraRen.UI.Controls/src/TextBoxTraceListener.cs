using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Special trace listener that appends output to a text box.
    /// </summary>
    public sealed class TextBoxTraceListener : TraceListener
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="targetBox">Box to write into.</param>
        public TextBoxTraceListener(TextBoxBase targetBox)
        {
            _target = targetBox;
            // Kept as a typed delegate so that Control.Invoke can marshal it to the box's UI
            // thread.
            _invokeWrite = SendString;
        }

        /// <summary>
        /// Write string to a text box.
        /// </summary>
        /// <param name="message">String.</param>
        public override void Write(string message)
        {
            // Invoke blocks the tracing thread until the UI thread has appended the text, so
            // writes keep their order.
            if (_target.InvokeRequired)
            {
                // need function to do write in a thread-safe way
                _target.Invoke(_invokeWrite, message);
            }
            else
            {
                // invoke Write string from the StringSendDelegate. 
                _invokeWrite(message);
            }
        }

        /// <summary>
        /// Write string to a text box with added new line.
        /// </summary>
        /// <param name="message">String.</param>
        public override void WriteLine(string message)
        {
            // Goes through Write so that both methods share the same thread marshaling.
            Write(message + Environment.NewLine);
        }

        /// <summary>
        /// Defines delegate for writing strings.
        /// </summary>
        /// <param name="message"></param>
        private delegate void StringSendDelegate(string message);

        /// <summary>
        /// The method that actually writes into the box.
        /// </summary>
        /// <param name="message"></param>
        private void SendString(string message)
        {
            _target.AppendText(message);
        }

        /// <summary>
        /// Function to invoke i order to call Write method in a thread-safe way.
        /// </summary>
        private readonly StringSendDelegate _invokeWrite;
        private readonly TextBoxBase _target;
    }
}
