using System;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Base of an object whose managed resources are released once, on the first Dispose.
    /// </summary>
    public abstract class SingleDisposeObject : IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed)
                return;

            // Set first, so a Dispose called again from inside DisposeManagedResources does nothing.
            _disposed = true;
            OnDisposing();
            DisposeManagedResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called before DisposeManagedResources on the first Dispose.
        /// </summary>
        internal virtual void OnDisposing()
        {
        }

        /// <summary>
        /// Releases the managed resources; called once.
        /// </summary>
        protected virtual void DisposeManagedResources()
        {
        }
    }

    /// <summary>
    /// A <see cref="SingleDisposeObject"/> bound to the thread that created it: Dispose is checked
    /// (in debug builds) to come from that thread unless the mode ignores access.
    /// </summary>
    public abstract class SingleDisposeThreadObject : SingleDisposeObject
    {
        private readonly ThreadAccessChecker _accessChecker;

        protected SingleDisposeThreadObject(ThreadAccessCheckerMode mode)
        {
            _accessChecker = new ThreadAccessChecker(mode);
            if (mode == ThreadAccessCheckerMode.IgnoreAccess)
                _accessChecker.TurnCheckOff();
        }

        internal override void OnDisposing()
        {
            _accessChecker.Check();
        }
    }

    /// <summary>
    /// A <see cref="SingleDisposeThreadObject"/> whose thread check belongs to the instance.
    /// </summary>
    public abstract class SingleDisposeThreadInstanceObject : SingleDisposeThreadObject
    {
        protected SingleDisposeThreadInstanceObject(ThreadAccessCheckerMode mode)
            : base(mode)
        {
        }
    }
}
