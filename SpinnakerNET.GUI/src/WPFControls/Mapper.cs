using System;
using System.Linq;
using System.Xml.Linq;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Maps a camera feature to the control that shows it and converts its value to and from the
    /// text the controls show. The GUI layout XML decides first: a Control element whose
    /// NodeToControl names the feature gives its ControlType. Otherwise the node's interface
    /// decides: a bool is a checkbox, an enumeration a combo box, a command a button, a float or an
    /// integer a slider, a string or a register integer an edit box. Integer features holding an IP
    /// address, a subnet mask, a gateway or a MAC address are shown in dotted or colon form.
    /// </summary>
    internal class Mapper : IMapper
    {
        private readonly XElement _xmlRoot;
        private INodeMap _nodeMap;

        public Mapper(XElement xmlRoot, INodeMap nodeMap)
        {
            _xmlRoot = xmlRoot;
            _nodeMap = nodeMap;
        }

        public void Disconnect()
        {
            _nodeMap = null;
        }

        public ControlType DetermineControlTypeFromNodeName(string nodename)
        {
            if (_xmlRoot != null)
            {
                foreach (XElement control in _xmlRoot.Descendants("Control"))
                {
                    XElement nodeToControl = control.Element("NodeToControl");
                    XAttribute type = control.Attribute("ControlType");
                    ControlType controlType;
                    if (nodeToControl != null && type != null && nodeToControl.Value == nodename &&
                        Enum.TryParse(type.Value.ToLower(), out controlType))
                    {
                        return controlType;
                    }
                }
            }

            INode node = _nodeMap == null ? null : _nodeMap[nodename];
            if (node is IBool)
                return ControlType.checkbox;
            if (node is IEnum)
                return ControlType.combobox;
            if (node is ICommand)
                return ControlType.button;
            if (node is IntReg || node is IString)
                return ControlType.editbox;
            if (node is IFloat || node is IInteger)
                return ControlType.slider;
            return ControlType.undefined;
        }

        private enum Format { None, IPAddress, MacAddress }

        private static Format FormatOf(string nodeName)
        {
            if (nodeName == null)
                return Format.None;
            if (nodeName.Contains("MACAddress") || nodeName.Contains("MacAddress"))
                return Format.MacAddress;
            if (nodeName.Contains("IPAddress") || nodeName.Contains("SubnetMask") || nodeName.Contains("Gateway"))
                return Format.IPAddress;
            return Format.None;
        }

        public bool IsFormatConversionRequired(string nodeName)
        {
            return FormatOf(nodeName) != Format.None;
        }

        public string FormatNodeValueToString(string nodeName, string representation = "", int decimalPlaces = 2)
        {
            INode node = _nodeMap == null ? null : _nodeMap[nodeName];
            return node == null ? string.Empty : FormatNodeValueToString(nodeName, node.GetType(), _nodeMap, representation, 0, decimalPlaces);
        }

        /// <summary>
        /// The node's value as text: numbers with the given decimal places (or in hex), addresses
        /// in their usual form, an enumeration as its current entry or, with enumIndex above 0, as
        /// the entry at that index.
        /// </summary>
        public string FormatNodeValueToString(string nodeName, Type nodeType, INodeMap nodeMap, string representation = "", int enumIndex = 0, int decimalPlaces = 2)
        {
            INode node = nodeMap[nodeName];
            IInteger integer = node as IInteger;
            if (integer != null)
            {
                switch (FormatOf(nodeName))
                {
                    case Format.IPAddress:
                        return UtilityClass.LongToIP(integer.Value);
                    case Format.MacAddress:
                        return UtilityClass.LongToMacAddressString(integer.Value);
                }
                if (representation == "HexNumber" || integer.Representation == Representation.HexNumber)
                    return "0x" + integer.Value.ToString("X");
                return integer.Value.ToString();
            }
            IFloat number = node as IFloat;
            if (number != null)
                return NumericFormatter.FormatNumericToString(number.Value, decimalPlaces);
            IEnum enumeration = node as IEnum;
            if (enumeration != null)
                return enumIndex > 0 && enumIndex < enumeration.Entries.Length ? enumeration.Entries[enumIndex].Symbolic : enumeration.Value.String;
            IBool boolean = node as IBool;
            if (boolean != null)
                return boolean.Value.ToString();
            IString text = node as IString;
            if (text != null)
                return text.Value;
            return node == null ? string.Empty : node.ToString();
        }

        /// <summary>Text as typed for an address feature, back in the integer form the node holds.</summary>
        public string ConvertStringToNodeFormat(string nodeName, string input)
        {
            switch (FormatOf(nodeName))
            {
                case Format.IPAddress:
                    return UtilityClass.IP2Long(input).ToString();
                case Format.MacAddress:
                    return Convert.ToInt64(UtilityClass.MacAddressToLongString(input), 16).ToString();
                default:
                    return input;
            }
        }
    }
}
