using System;
using System.Threading;

/// <summary>
/// A counted reference to a shared object. Every handle (the first one and each Copy) holds one
/// count; disposing a handle releases that count once, and releasing the last count disposes the
/// shared value if it is IDisposable. It lives in the global namespace so that the domain code and
/// the GL canvases reach the same type.
/// </summary>
public sealed class CountedRef<T> : IDisposable
{
	private sealed class Counter
	{
		public int Count;
	}

	private readonly T m_value;
	private readonly Counter m_counter;
	private int m_released;

	public CountedRef(T value)
		: this(value, new Counter { Count = 1 })
	{
	}

	private CountedRef(T value, Counter counter)
	{
		m_value = value;
		m_counter = counter;
	}

	public T Value
	{
		get
		{
			if (m_released != 0)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
			return m_value;
		}
	}

	/// <summary>
	/// Returns a new handle to the same value and adds one count for it.
	/// </summary>
	public CountedRef<T> Copy()
	{
		lock (m_counter)
		{
			if (m_released != 0 || m_counter.Count == 0)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
			m_counter.Count++;
		}
		return new CountedRef<T>(m_value, m_counter);
	}

	public void Dispose()
	{
		// A handle releases its count once, however often it is disposed.
		if (Interlocked.Exchange(ref m_released, 1) != 0)
		{
			return;
		}
		bool last;
		lock (m_counter)
		{
			last = --m_counter.Count == 0;
		}
		if (last)
		{
			IDisposable disposable = m_value as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
	}
}
