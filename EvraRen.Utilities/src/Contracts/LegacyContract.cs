/*
 * Guard helpers that throw when a condition is false: Requires raises a caller-chosen exception
 * type built by reflection, while Assert and Invariant raise InvalidOperationException, with or
 * without a message.
 */
using System;

namespace EvraRen.Utilities.Contracts
{
    public static class LegacyContract
    {
        public static void Requires<TException>(bool condition) where TException : Exception
        {
            if (!condition)
            {
                throw (TException)Activator.CreateInstance(typeof(TException));
            }
        }

        public static void Requires<TException>(bool condition, string userMessage) where TException : Exception
        {
            if (!condition)
            {
                // The string goes to whichever constructor takes a single string, so TException
                // needs one; for ArgumentNullException that is the parameter-name constructor, not
                // the message one.
                throw (TException)Activator.CreateInstance(typeof(TException), userMessage);
            }
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                throw new InvalidOperationException();
            }
        }

        public static void Assert(bool condition, string userMessage)
        {
            if (!condition)
            {
                throw new InvalidOperationException(userMessage);
            }
        }

        public static void Invariant(bool condition)
        {
            Assert(condition);
        }

        public static void Invariant(bool condition, string userMessage)
        {
            Assert(condition, userMessage);
        }
    }
}
