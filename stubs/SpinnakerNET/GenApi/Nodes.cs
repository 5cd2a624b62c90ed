// Stand-in for the GenApi node types of the FLIR Spinnaker .NET SDK (SpinnakerNET.GenApi), which no
// registry serves: only the members the callers use. A node holds its value, its range and its
// access mode, as a camera's feature would; reading a node that is not readable, writing one that
// is not writable, or writing a value outside the node's range, increment or entries throws
// SpinnakerException, as the SDK does. There is no camera behind the nodes: a test builds them and
// adds them to a NodeMap (and may change a node's AccessMode, as a camera does with its state).
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpinnakerNET.GenApi
{
	/// <summary>The GenICam access modes: not implemented, not available, write-only, read-only, read-write.</summary>
	public enum AccessMode
	{
		NI,
		NA,
		WO,
		RO,
		RW
	}

	public interface INode
	{
		string Name { get; }
		bool IsReadable { get; }
		bool IsWritable { get; }
	}

	public interface IFloat : INode
	{
		double Value { get; set; }
		double Min { get; }
		double Max { get; }
	}

	public interface IInteger : INode
	{
		long Value { get; set; }
		long Min { get; }
		long Max { get; }
		long Increment { get; }
	}

	public interface IBool : INode
	{
		bool Value { get; set; }
	}

	public interface IString : INode
	{
		string Value { get; set; }
	}

	public interface IEnumEntry : INode
	{
		string Symbolic { get; }
		bool IsAvailable { get; }
	}

	public interface IEnum : INode
	{
		EnumValue Value { get; set; }
		EnumEntry[] Entries { get; }
	}

	public interface INodeMap
	{
		/// <summary>The node of that name if it exists and is a T, else null.</summary>
		T GetNode<T>(string name) where T : class, INode;
	}

	/// <summary>What every node shares: its name and its access mode.</summary>
	public abstract class Node : INode
	{
		protected Node(string name, AccessMode accessMode)
		{
			Name = name;
			AccessMode = accessMode;
		}

		public string Name { get; private set; }

		/// <summary>The node's current access; a camera changes it with its state.</summary>
		public AccessMode AccessMode { get; set; }

		public bool IsAvailable { get { return AccessMode != AccessMode.NI && AccessMode != AccessMode.NA; } }
		public bool IsReadable { get { return AccessMode == AccessMode.RO || AccessMode == AccessMode.RW; } }
		public bool IsWritable { get { return AccessMode == AccessMode.WO || AccessMode == AccessMode.RW; } }

		protected void CheckReadable()
		{
			if (!IsReadable)
				throw new SpinnakerException("Node " + Name + " is not readable (access mode " + AccessMode + ").");
		}

		protected void CheckWritable()
		{
			if (!IsWritable)
				throw new SpinnakerException("Node " + Name + " is not writable (access mode " + AccessMode + ").");
		}

		protected SpinnakerException OutOfRange(object value)
		{
			return new SpinnakerException("Value " + value + " is out of range for node " + Name + ".");
		}
	}

	public class Float : Node, IFloat
	{
		private double _value;

		public Float(string name, double value, double min, double max, AccessMode accessMode = AccessMode.RW) : base(name, accessMode)
		{
			_value = value;
			Min = min;
			Max = max;
		}

		public double Min { get; private set; }
		public double Max { get; private set; }

		public double Value
		{
			get { CheckReadable(); return _value; }
			set
			{
				CheckWritable();
				if (value < Min || value > Max)
					throw OutOfRange(value);
				_value = value;
			}
		}
	}

	public class Integer : Node, IInteger
	{
		private long _value;

		public Integer(string name, long value, long min, long max, long increment = 1, AccessMode accessMode = AccessMode.RW) : base(name, accessMode)
		{
			_value = value;
			Min = min;
			Max = max;
			Increment = increment;
		}

		public long Min { get; private set; }
		public long Max { get; private set; }
		public long Increment { get; private set; }

		public long Value
		{
			get { CheckReadable(); return _value; }
			set
			{
				CheckWritable();
				if (value < Min || value > Max || (value - Min) % Increment != 0)
					throw OutOfRange(value);
				_value = value;
			}
		}
	}

	public class BoolNode : Node, IBool
	{
		private bool _value;

		public BoolNode(string name, bool value, AccessMode accessMode = AccessMode.RW) : base(name, accessMode)
		{
			_value = value;
		}

		public bool Value
		{
			get { CheckReadable(); return _value; }
			set { CheckWritable(); _value = value; }
		}
	}

	public class StringNode : Node, IString
	{
		private string _value;

		public StringNode(string name, string value, AccessMode accessMode = AccessMode.RO) : base(name, accessMode)
		{
			_value = value;
		}

		public string Value
		{
			get { CheckReadable(); return _value; }
			set { CheckWritable(); _value = value; }
		}

		public static explicit operator string(StringNode node)
		{
			return node.Value;
		}
	}

	/// <summary>One entry of an enumeration node: its symbolic name and its integer value.</summary>
	public class EnumEntry : Node, IEnumEntry
	{
		public EnumEntry(string symbolic, long value, AccessMode accessMode = AccessMode.RO) : base(symbolic, accessMode)
		{
			Symbolic = symbolic;
			Value = value;
		}

		public string Symbolic { get; private set; }
		public long Value { get; private set; }

		public static explicit operator string(EnumEntry entry)
		{
			return entry.Symbolic;
		}
	}

	/// <summary>The value of an enumeration node, given by its symbolic name.</summary>
	public class EnumValue
	{
		public EnumValue(string symbolic)
		{
			String = symbolic;
		}

		public string String { get; private set; }

		public static implicit operator EnumValue(string symbolic)
		{
			return new EnumValue(symbolic);
		}

		public override string ToString()
		{
			return String;
		}
	}

	/// <summary>
	/// An enumeration node: its value is one of its available entries; its first entry is the
	/// value it starts with.
	/// </summary>
	public class Enumeration : Node, IEnum
	{
		private EnumEntry _current;

		public Enumeration(string name, AccessMode accessMode, params EnumEntry[] entries) : base(name, accessMode)
		{
			Entries = entries;
			_current = entries.FirstOrDefault();
		}

		public EnumEntry[] Entries { get; private set; }

		public EnumValue Value
		{
			get { CheckReadable(); return new EnumValue(_current.Symbolic); }
			set
			{
				CheckWritable();
				EnumEntry entry = Entries.FirstOrDefault(e => e.Symbolic == value.String && e.IsAvailable);
				if (entry == null)
					throw OutOfRange(value.String);
				_current = entry;
			}
		}
	}

	/// <summary>A camera's nodes by name.</summary>
	public class NodeMap : INodeMap
	{
		private readonly Dictionary<string, INode> _nodes = new Dictionary<string, INode>();

		public void Add(INode node)
		{
			_nodes[node.Name] = node;
		}

		public T GetNode<T>(string name) where T : class, INode
		{
			INode node;
			return _nodes.TryGetValue(name, out node) ? node as T : null;
		}
	}
}
