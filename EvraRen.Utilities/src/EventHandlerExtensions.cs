using System;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Raises an event only when it has subscribers; the handler is read once, so a subscriber
    /// leaving on another thread between the check and the call does no harm.
    /// </summary>
    public static class EventHandlerExtensions
    {
        public static void SafeInvoke(this EventHandler handler, object sender)
        {
            SafeInvoke(handler, sender, EventArgs.Empty);
        }

        public static void SafeInvoke(this EventHandler handler, object sender, EventArgs e)
        {
            if (handler != null) handler(sender, e);
        }

        public static void SafeInvoke<T>(this EventHandler<T> handler, object sender, T e)
        {
            if (handler != null) handler(sender, e);
        }

        public static void SafeInvoke<T>(this TypeSafePropertyChangedEventHandler<T> handler, object sender, T name)
        {
            if (handler != null) handler(sender, name);
        }
    }
}
