using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

// In the global namespace: the callers import EvraRen.Utilities or OpenGLCanvasBase, and both
// must find it.

/// <summary>
/// A counted reference to a shared value. Every copy is a handle of its own that must be
/// disposed; the value itself is disposed (when it is IDisposable) with the last handle. As a
/// data member (e.g. a scene's coordinate system in the project file) it stores its value, and
/// is read back as the first handle to it.
/// </summary>
[DataContract]
public sealed class CountedRef<T> : IDisposable where T : class
{
    private sealed class Counter
    {
        public T Value;
        public int Count;
    }

    private Counter _counter;
    private bool _disposed;

    [DataMember(Name = "Value")]
    private T SerializedValue
    {
        get { return Value; }
        set { _counter = new Counter { Value = value, Count = 1 }; }
    }

    public CountedRef(T value)
        : this(new Counter { Value = value, Count = 1 })
    {
        if (value == null) throw new ArgumentNullException("value");
    }

    private CountedRef(Counter counter)
    {
        _counter = counter;
    }

    /// <summary>
    /// The shared value; throws once this handle is disposed.
    /// </summary>
    public T Value
    {
        get
        {
            if (_disposed) throw new ObjectDisposedException(GetType().Name);
            return _counter.Value;
        }
    }

    /// <summary>
    /// A new handle to the same value.
    /// </summary>
    public CountedRef<T> Copy()
    {
        lock (_counter)
        {
            if (_disposed) throw new ObjectDisposedException(GetType().Name);
            _counter.Count++;
        }
        return new CountedRef<T>(_counter);
    }

    public void Dispose()
    {
        T valueToDispose = null;
        lock (_counter)
        {
            if (_disposed) return;
            _disposed = true;
            if (--_counter.Count == 0)
            {
                valueToDispose = _counter.Value;
                _counter.Value = null;
            }
        }

        var disposable = valueToDispose as IDisposable;
        if (disposable != null) disposable.Dispose();
    }
}

/// <summary>
/// Null-tolerant helpers for counted references and their lists.
/// </summary>
public static class CountedRefExtensions
{
    public static CountedRef<T> CopyOrNull<T>(this CountedRef<T> reference) where T : class
    {
        return reference == null ? null : reference.Copy();
    }

    public static T GetValueOrNull<T>(this CountedRef<T> reference) where T : class
    {
        return reference == null ? null : reference.Value;
    }

    /// <summary>
    /// Copies every handle; the items must not be null.
    /// </summary>
    public static CountedRef<T>[] Copy<T>(this IEnumerable<CountedRef<T>> references) where T : class
    {
        return references.Select(item => item.Copy()).ToArray();
    }

    /// <summary>
    /// Copies every handle, null items staying null; a null list gives null.
    /// </summary>
    public static CountedRef<T>[] CopyOrNull<T>(this IEnumerable<CountedRef<T>> references) where T : class
    {
        return references == null ? null : references.Select(item => item.CopyOrNull()).ToArray();
    }

    /// <summary>
    /// The values; the items must not be null.
    /// </summary>
    public static T[] GetValues<T>(this IEnumerable<CountedRef<T>> references) where T : class
    {
        return references.Select(item => item.Value).ToArray();
    }

    /// <summary>
    /// The values, null for null items.
    /// </summary>
    public static T[] GetValuesAndOrNulls<T>(this IEnumerable<CountedRef<T>> references) where T : class
    {
        return references.Select(item => item.GetValueOrNull()).ToArray();
    }
}
