using System.Windows.Forms;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI.WinFormControls
{
    /// <summary>
    /// Shows what a node says of itself (names, interface, access, visibility, value, range,
    /// tooltip, description) as read-only rows of a property grid. Empty until a node is given.
    /// </summary>
    internal class NodeInformationControl : UserControl
    {
        private readonly PropertyGrid _grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = true };

        public NodeInformationControl()
        {
            Controls.Add(_grid);
        }

        public void UpdateNodeInformation(IValue node)
        {
            // A fresh table on every call, so no rows of an earlier node remain. A null node
            // leaves the grid empty.
            PropertyTable table = new PropertyTable();
            table.ParentGrid = _grid;
            if (node != null)
            {
                // The first matching interface decides. Anything not float, enum, bool, command or
                // string is listed as IInteger, categories included.
                PropertySpec.NodeType type = node is IFloat ? PropertySpec.NodeType.IFloat
                    : node is IEnum ? PropertySpec.NodeType.IEnum
                    : node is IBool ? PropertySpec.NodeType.IBool
                    : node is ICommand ? PropertySpec.NodeType.ICommand
                    : node is IString ? PropertySpec.NodeType.IString
                    : PropertySpec.NodeType.IInteger;
                Add(table, node, type, "Name", node.Name);
                Add(table, node, type, "Display Name", node.DisplayName);
                Add(table, node, type, "Interface", node.GetType().Name);
                // Tested in this order: an unimplemented node shows NI and an unavailable one NA,
                // whatever else it reports.
                Add(table, node, type, "Access Mode", !node.IsImplemented ? "NI" : !node.IsAvailable ? "NA"
                    : node.IsReadable && node.IsWritable ? "RW" : node.IsReadable ? "RO" : "WO");
                Add(table, node, type, "Visibility", node.Visibility.ToString());
                // A category holds no value of its own, so it gets no Value row.
                if (node.IsReadable && !(node is ICategory))
                {
                    Add(table, node, type, "Value", node.ToString());
                }
                IFloat number = node as IFloat;
                IInteger integer = node as IInteger;
                // Range rows only for a readable node. A float adds its unit, an integer its
                // increment.
                if (number != null && node.IsReadable)
                {
                    Add(table, node, type, "Minimum", number.Min.ToString());
                    Add(table, node, type, "Maximum", number.Max.ToString());
                    Add(table, node, type, "Unit", number.Unit);
                }
                else if (integer != null && node.IsReadable)
                {
                    Add(table, node, type, "Minimum", integer.Min.ToString());
                    Add(table, node, type, "Maximum", integer.Max.ToString());
                    Add(table, node, type, "Increment", integer.Increment.ToString());
                }
                Add(table, node, type, "Tooltip", node.ToolTip);
                Add(table, node, type, "Description", node.Description);
            }
            _grid.SelectedObject = table;
        }

        private static void Add(PropertyTable table, IValue node, PropertySpec.NodeType type, string name, string value)
        {
            // Every row is read-only, filed under "Node", and keyed by its name.
            table.Properties.Add(new PropertySpec(name, node.Name, type, node.Visibility, typeof(string), "Node", null, true));
            table[name] = value;
        }
    }
}
