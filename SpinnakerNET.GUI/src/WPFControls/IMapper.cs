/*
 * Picks a control kind for each node name and converts node values to display strings and back to
 * node format.
 */
using System;

using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI.WPFControls
{
    interface IMapper
    {
        void Disconnect();
        ControlType DetermineControlTypeFromNodeName(string nodename);
        bool IsFormatConversionRequired(string nodeName);
        /// <summary>
        /// By default, the representation is empty, the enum index is 0 and two decimal places are
        /// used.
        /// </summary>
        string FormatNodeValueToString(string nodeName, Type nodeType, INodeMap nodeMap, string representation = "", int enumIndex = 0, int decimalPlaces = 2);
        string FormatNodeValueToString(string nodeName, string representation = "", int decimalPlaces = 2);
        string ConvertStringToNodeFormat(string nodeName, string input);
    }
}
