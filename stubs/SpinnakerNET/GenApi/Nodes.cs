// Stand-in for the GenApi node types of the FLIR Spinnaker .NET SDK (SpinnakerNET.GenApi), which no
// registry serves: only the members the callers use. A node holds its value, its range and its
// access mode, as a camera's feature would; reading a node that is not readable, writing one that
// is not writable, or writing a value outside the node's range, increment or entries throws
// SpinnakerException, as the SDK does, and a write tells the node's Updated handlers. There is no
// camera behind the nodes: a test builds them and adds them to a NodeMap. The nodes hold no cached
// values, so there is nothing for a node map to invalidate or poll.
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

	/// <summary>The GenICam visibility levels: who a feature is shown to.</summary>
	public enum Visibility
	{
		Beginner,
		Expert,
		Guru,
		Invisible
	}

	/// <summary>How a number is meant to be shown.</summary>
	public enum Representation
	{
		PureNumber,
		HexNumber
	}

	public delegate void NodeEventHandler(INode node);

	public interface INode
	{
		string Name { get; }
		string DisplayName { get; }
		string ToolTip { get; }
		string Description { get; }
		Visibility Visibility { get; }
		bool IsImplemented { get; }
		bool IsAvailable { get; }
		bool IsReadable { get; }
		bool IsWritable { get; }
		event NodeEventHandler Updated;
	}

	public interface IValue : INode
	{
	}

	/// <summary>A node that selects which instance other features address (e.g. GainSelector).</summary>
	public interface ISelector : INode
	{
		bool IsSelector { get; }
		FeatureList SelectedFeatures { get; }
	}

	public class FeatureList : List<IValue>
	{
	}

	public interface IFloat : IValue
	{
		double Value { get; set; }
		double Min { get; }
		double Max { get; }
		string Unit { get; }
		Representation Representation { get; }
		INode Alias { get; }
	}

	public interface IInteger : IValue
	{
		long Value { get; set; }
		long Min { get; }
		long Max { get; }
		long Increment { get; }
		Representation Representation { get; }
	}

	public interface IBool : IValue
	{
		bool Value { get; set; }
	}

	public interface IString : IValue
	{
		string Value { get; set; }
	}

	public interface ICommand : IValue
	{
		void Execute();
	}

	public interface ICategory : IValue
	{
		FeatureList Features { get; }
	}

	public interface IEnumEntry : IValue
	{
		string Symbolic { get; }
		long Value { get; }
	}

	public interface IEnum : IValue
	{
		EnumValue Value { get; set; }
		EnumEntry[] Entries { get; }
		string[] Symbolics { get; }
	}

	public interface INodeMap
	{
		/// <summary>The node of that name if it exists and is a T, else null.</summary>
		T GetNode<T>(string name) where T : class, INode;

		/// <summary>The node of that name, or null.</summary>
		INode this[string name] { get; }

		void InvalidateNodes();

		void Poll(long elapsedTimeMs);
	}

	/// <summary>What every node shares: its names and texts, its access mode and its Updated event.</summary>
	public abstract class Node : IValue, ISelector
	{
		protected Node(string name, AccessMode accessMode)
		{
			Name = name;
			AccessMode = accessMode;
			SelectedFeatures = new FeatureList();
		}

		public string Name { get; private set; }

		/// <summary>A node made here has no texts of its own: it shows its name to everyone.</summary>
		public string DisplayName { get { return Name; } }
		public string ToolTip { get { return string.Empty; } }
		public string Description { get { return string.Empty; } }
		public Visibility Visibility { get { return Visibility.Beginner; } }

		public AccessMode AccessMode { get; private set; }

		public bool IsImplemented { get { return AccessMode != AccessMode.NI; } }
		public bool IsAvailable { get { return AccessMode != AccessMode.NI && AccessMode != AccessMode.NA; } }
		public bool IsReadable { get { return AccessMode == AccessMode.RO || AccessMode == AccessMode.RW; } }
		public bool IsWritable { get { return AccessMode == AccessMode.WO || AccessMode == AccessMode.RW; } }

		/// <summary>The features whose instance this node selects; a selector has at least one.</summary>
		public FeatureList SelectedFeatures { get; private set; }

		public bool IsSelector { get { return SelectedFeatures.Count > 0; } }

		public event NodeEventHandler Updated;

		protected void OnUpdated()
		{
			NodeEventHandler handler = Updated;
			if (handler != null)
				handler(this);
		}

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
			Unit = string.Empty;
		}

		public double Min { get; private set; }
		public double Max { get; private set; }
		public string Unit { get; private set; }
		public Representation Representation { get; }

		/// <summary>An integer node holding the same feature in raw steps: none here.</summary>
		public INode Alias { get; }

		public double Value
		{
			get { CheckReadable(); return _value; }
			set
			{
				CheckWritable();
				if (value < Min || value > Max)
					throw OutOfRange(value);
				_value = value;
				OnUpdated();
			}
		}

		public override string ToString()
		{
			return Value.ToString();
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
		public Representation Representation { get; }

		public long Value
		{
			get { CheckReadable(); return _value; }
			set
			{
				CheckWritable();
				if (value < Min || value > Max || (value - Min) % Increment != 0)
					throw OutOfRange(value);
				_value = value;
				OnUpdated();
			}
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}

	/// <summary>An integer feature read from and written to a device register.</summary>
	public class IntReg : Integer
	{
		public IntReg(string name, long value, long min, long max, AccessMode accessMode = AccessMode.RW) : base(name, value, min, max, 1, accessMode)
		{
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
			set { CheckWritable(); _value = value; OnUpdated(); }
		}

		public override string ToString()
		{
			return Value.ToString();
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
			set { CheckWritable(); _value = value; OnUpdated(); }
		}

		public override string ToString()
		{
			return Value;
		}

		public static implicit operator string(StringNode node)
		{
			return node.Value;
		}
	}

	/// <summary>A string feature held in a device register.</summary>
	public class StringReg : StringNode
	{
		public StringReg(string name, string value, AccessMode accessMode = AccessMode.RO) : base(name, value, accessMode)
		{
		}
	}

	/// <summary>A block of device memory (e.g. a file access buffer).</summary>
	public class Register : Node
	{
		private byte[] _data;

		public Register(string name, int length, AccessMode accessMode = AccessMode.RW) : base(name, accessMode)
		{
			_data = new byte[length];
		}

		public long Length { get { return _data.Length; } }

		public void Read(out byte[] buffer)
		{
			CheckReadable();
			buffer = (byte[])_data.Clone();
		}

		public void Write(byte[] buffer)
		{
			CheckWritable();
			if (buffer.Length > _data.Length)
				throw OutOfRange(buffer.Length + " bytes");
			Array.Copy(buffer, _data, buffer.Length);
			OnUpdated();
		}
	}

	/// <summary>A command feature: executing it runs what the (simulated) device does for it.</summary>
	public class Command : Node, ICommand
	{
		private readonly Action _action;

		public Command(string name, Action action, AccessMode accessMode = AccessMode.WO) : base(name, accessMode)
		{
			_action = action;
		}

		public void Execute()
		{
			CheckWritable();
			if (_action != null)
				_action();
			OnUpdated();
		}
	}

	/// <summary>A group of features, as the camera's feature tree shows them.</summary>
	public class Category : Node, ICategory
	{
		public Category(string name, params IValue[] features) : base(name, AccessMode.RO)
		{
			Features = new FeatureList();
			Features.AddRange(features);
		}

		public FeatureList Features { get; private set; }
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

		public override string ToString()
		{
			return Symbolic;
		}

		public static implicit operator string(EnumEntry entry)
		{
			return entry.Symbolic;
		}
	}

	/// <summary>The value of an enumeration node, by symbolic name or by integer value.</summary>
	public class EnumValue
	{
		private readonly long? _int;

		public EnumValue(string symbolic, long? value)
		{
			String = symbolic;
			_int = value;
		}

		public string String { get; private set; }

		public long Int
		{
			get
			{
				if (_int == null)
					throw new SpinnakerException("The value " + String + " has no integer value.");
				return _int.Value;
			}
		}

		internal bool HasInt { get { return _int != null; } }

		public static implicit operator EnumValue(string symbolic)
		{
			return new EnumValue(symbolic, null);
		}

		public static implicit operator EnumValue(long value)
		{
			return new EnumValue(null, value);
		}

		public static implicit operator string(EnumValue value)
		{
			return value.String;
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

		/// <summary>The symbolic names of the entries that can be chosen now.</summary>
		public string[] Symbolics
		{
			get { return Entries.Where(e => e.IsAvailable).Select(e => e.Symbolic).ToArray(); }
		}

		public EnumValue Value
		{
			get { CheckReadable(); return new EnumValue(_current.Symbolic, _current.Value); }
			set
			{
				CheckWritable();
				EnumEntry entry = Entries.FirstOrDefault(e => e.IsAvailable && (value.HasInt ? e.Value == value.Int : e.Symbolic == value.String));
				if (entry == null)
					throw OutOfRange(value.HasInt ? value.Int.ToString() : value.String);
				_current = entry;
				OnUpdated();
			}
		}

		public override string ToString()
		{
			return Value.String;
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
			return this[name] as T;
		}

		public INode this[string name]
		{
			get
			{
				INode node;
				return name != null && _nodes.TryGetValue(name, out node) ? node : null;
			}
		}

		public void InvalidateNodes()
		{
		}

		public void Poll(long elapsedTimeMs)
		{
		}
	}
}
