namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>The cell of a table container a child control sits in.</summary>
    public class ItemPosition
    {
        public ItemPosition(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; private set; }
        public int Column { get; private set; }
    }
}
