using System;
using System.Collections.Generic;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Base of a class of which only one instance may exist at a time: creating a second one while
    /// the first is still alive throws.
    /// </summary>
    public abstract class SingleInstanceClass<T> where T : class
    {
        private static readonly WeakReference LiveInstance = new WeakReference(null);

        protected SingleInstanceClass()
        {
            lock (LiveInstance)
            {
                if (LiveInstance.IsAlive)
                {
                    // The earlier instance may only wait for collection; what finalizers
                    // released is collected by the second pass.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    if (LiveInstance.IsAlive)
                        throw new InvalidOperationException("Only one instance of " + typeof(T).Name + " may exist at a time.");
                }
                LiveInstance.Target = this;
            }
        }
    }

    /// <summary>
    /// Holds one object that is registered after its holders were created.
    /// </summary>
    public sealed class SingleObjectContainer<T> where T : class
    {
        private T _object;

        public void Register(T obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (_object != null) throw new InvalidOperationException("An object is already registered.");
            _object = obj;
        }

        public T Get()
        {
            if (_object == null) throw new InvalidOperationException("No object is registered yet.");
            return _object;
        }
    }

    /// <summary>
    /// Counts live instances per type, added on creation and removed on release, to find at the
    /// end the ones never released (or released twice).
    /// </summary>
    public sealed class InstanceChecker
    {
        private static readonly InstanceChecker _instance = new InstanceChecker();
        private readonly Dictionary<Type, int> _counts = new Dictionary<Type, int>();

        private InstanceChecker()
        {
        }

        public static InstanceChecker Instance
        {
            get { return _instance; }
        }

        public void Add(Type type)
        {
            lock (_counts)
            {
                int count;
                _counts.TryGetValue(type, out count);
                _counts[type] = count + 1;
            }
        }

        public void Remove(Type type)
        {
            lock (_counts)
            {
                int count;
                _counts.TryGetValue(type, out count);
                _counts[type] = count - 1;
            }
        }

        /// <summary>
        /// Throws when any type has instances added and not removed, or removed more often.
        /// </summary>
        public void CheckAndThrowOnError()
        {
            lock (_counts)
            {
                var errors = new List<string>();
                foreach (var pair in _counts)
                {
                    if (pair.Value != 0)
                        errors.Add(pair.Key.FullName + ": " + pair.Value);
                }

                if (errors.Count > 0)
                    throw new InvalidOperationException("Instances not released: " + string.Join(", ", errors));
            }
        }
    }
}
