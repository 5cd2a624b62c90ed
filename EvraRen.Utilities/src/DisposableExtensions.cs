using System;

namespace EvraRen.Utilities
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Dispose IDisposable value, if value is not null.
        /// </summary>
        /// <typeparam name="T">Type implementing IDisposable.</typeparam>
        /// <param name="theDisposable">IDisposable.</param>
        public static void DisposeWhenNotNull<T>(ref T theDisposable) where T : IDisposable
        {
            // Taken by ref so the caller's own field is cleared, and a second call does nothing.
            if (theDisposable != null)
            {
                theDisposable.Dispose();
                theDisposable = default(T);
            }
        }

        /// <summary>
        /// Dispose IDisposable if is valid.
        /// </summary>
        /// <param name="disposable">IDisposable.</param>
        /// <returns>Returns true if valid IDisposable was provided.</returns>
        public static bool DisposeIfValid(this IDisposable disposable)
        {
            // Unlike DisposeWhenNotNull, the caller's reference is left unchanged.
            if (disposable != null)
            {
                disposable.Dispose();
                return true;
            }

            return false;
        }
    }
}
