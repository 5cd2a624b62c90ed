using System;
using System.Collections.ObjectModel;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// A snapshot of one node, read on a worker thread and handed to a control's UI thread: its
    /// names, its access, its value as a number, as text, as a bool or as an enumeration entry, its
    /// range and unit, and an enumeration's selectable entries. A read that fails leaves the rest
    /// at their defaults and keeps the exception.
    /// </summary>
    internal class NodeStatus
    {
        /// <summary>What to read: the value only, or everything.</summary>
        public enum StatusType
        {
            VALUE,
            AllNodes
        }

        /// <summary>
        /// Defaults are two decimal places, everything read, and no mapper.
        /// </summary>
        public NodeStatus(INode node) : this(node, null, 2)
        {
        }

        public NodeStatus(INode node, IMapper mapper) : this(node, mapper, 2)
        {
        }

        public NodeStatus(INode node, IMapper mapper, int decimalPlaces) : this(node, mapper, StatusType.AllNodes, decimalPlaces)
        {
        }

        public NodeStatus(INode node, IMapper mapper, StatusType statusType) : this(node, mapper, statusType, 2)
        {
        }

        private NodeStatus(INode node, IMapper mapper, StatusType statusType, int decimalPlaces)
        {
            CurrentNode = node;
            // NaN marks a number not read. A node that is unreadable, not numeric, or that failed
            // keeps NaN. Test with double.IsNaN, since NaN never equals itself.
            CurrentValue = double.NaN;
            Min = double.NaN;
            Max = double.NaN;
            Unit = string.Empty;
            CurrentStringValue = string.Empty;
            Entries = new ObservableCollection<ComboBoxControl.Entry>();
            // An exception stops the reads where it occurs. Fields read before it keep their
            // values.
            try
            {
                NodeName = node.Name;
                NodeType = node.GetType();
                IsImplemented = node.IsImplemented;
                IsAvailable = node.IsAvailable;
                IsReadable = node.IsReadable;
                IsWritable = node.IsWritable;
                // With VALUE, the display name and tooltip stay null, and range, unit and entries
                // stay at their defaults.
                if (statusType == StatusType.AllNodes)
                {
                    NodeDisplayName = node.DisplayName;
                    Tooltip = node.ToolTip;
                }
                if (IsReadable)
                {
                    ReadValue(node, statusType);
                    // Runs after ReadValue, because FormatValue uses CurrentValue and
                    // CurrentEnumValue. A given mapper's text takes precedence.
                    CurrentStringValue = mapper != null
                        ? mapper.FormatNodeValueToString(node.Name, "", decimalPlaces)
                        : FormatValue(node, decimalPlaces);
                }
            }
            catch (Exception ex)
            {
                ExceptionObject = ex;
            }
        }

        private void ReadValue(INode node, StatusType statusType)
        {
            IFloat number = node as IFloat;
            IInteger integer = node as IInteger;
            IBool boolean = node as IBool;
            IEnum enumeration = node as IEnum;
            // The first interface that matches decides how the node is read.
            if (number != null)
            {
                CurrentValue = number.Value;
                if (statusType == StatusType.AllNodes)
                {
                    Min = number.Min;
                    Max = number.Max;
                    Unit = number.Unit;
                }
            }
            else if (integer != null)
            {
                CurrentValue = integer.Value;
                if (statusType == StatusType.AllNodes)
                {
                    Min = integer.Min;
                    Max = integer.Max;
                }
            }
            else if (boolean != null)
            {
                CurrentBooleanValue = boolean.Value;
                // A bool is also kept as 1 or 0, so every readable type gives a number.
                CurrentValue = boolean.Value ? 1 : 0;
            }
            else if (enumeration != null)
            {
                CurrentEnumValue = enumeration.Value;
                // For an enumeration, the number is the selected entry's integer value.
                CurrentValue = CurrentEnumValue.Int;
                if (statusType == StatusType.AllNodes)
                {
                    foreach (EnumEntry entry in enumeration.Entries)
                    {
                        // Only implemented and available entries are offered, so the list can be
                        // shorter than the enumeration.
                        if (entry.IsImplemented && entry.IsAvailable)
                        {
                            Entries.Add(new ComboBoxControl.Entry(entry.DisplayName, entry.Value));
                        }
                    }
                }
            }
        }

        private string FormatValue(INode node, int decimalPlaces)
        {
            if (node is IFloat)
                return NumericFormatter.FormatNumericToString(CurrentValue, decimalPlaces);
            if (node is IEnum)
                return CurrentEnumValue.String;
            // Integers, strings and every other kind use the node's own text.
            return node.ToString();
        }

        public INode CurrentNode { get; private set; }
        public string NodeName { get; private set; }
        public string NodeDisplayName { get; private set; }
        public string Tooltip { get; private set; }
        public Type NodeType { get; private set; }
        public bool IsImplemented { get; private set; }
        public bool IsAvailable { get; private set; }
        public bool IsReadable { get; private set; }
        public bool IsWritable { get; private set; }
        public double CurrentValue { get; private set; }
        public string CurrentStringValue { get; private set; }
        public bool CurrentBooleanValue { get; private set; }
        public EnumValue CurrentEnumValue { get; private set; }
        public ObservableCollection<ComboBoxControl.Entry> Entries { get; private set; }
        public double Min { get; private set; }
        public double Max { get; private set; }
        public string Unit { get; private set; }
        public Exception ExceptionObject { get; private set; }
    }
}
