/*
 * Orders list view rows describing found systems by up to three columns in turn: a later column is
 * consulted only when the earlier ones tie, and a negative index switches that level off. Each
 * row's Tag must hold a SystemComplianceReport, because every comparison casts it, even for the
 * text column.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using JetBrains.Annotations;

namespace EvraRen.SSG.Hw
{
    [ImmutableObject(true)]
    internal sealed class FoundSystemsListSorter : IComparer
    {
        private readonly int _primaryColumnIndex;
        private readonly int _secondaryColumnIndex;
        private readonly int _ternaryColumnIndex;

        public FoundSystemsListSorter(int primarycolumnIndex, int secondaryColumnIndex = -1,
            int ternaryColumnIndex = -1)
        {
            _primaryColumnIndex = primarycolumnIndex;
            _secondaryColumnIndex = secondaryColumnIndex;
            _ternaryColumnIndex = ternaryColumnIndex;
        }

        public int Compare(object x, object y)
        {
            var itemX = (ListViewItem) x;
            var itemY = (ListViewItem) y;

            int res = 0;

            if (res == 0 && _primaryColumnIndex >= 0)
                res = CompareInternal(_primaryColumnIndex, itemX, itemY);
            if (res == 0 && _secondaryColumnIndex >= 0)
                res = CompareInternal(_secondaryColumnIndex, itemX, itemY);
            if (res == 0 && _ternaryColumnIndex >= 0)
                res = CompareInternal(_ternaryColumnIndex, itemX, itemY);

            return res;
        }

        private static int CompareInternal(int columnIndex, ListViewItem itemX, ListViewItem itemY)
        {
            var rx = (SystemComplianceReport) itemX.Tag;
            var ry = (SystemComplianceReport) itemY.Tag;
            switch (columnIndex)
            {
                case 0:
                    return rx.Layout.Kind.CompareTo(ry.Layout.Kind);
                case 1:
                    // Compares the displayed text of the second subitem ordinally, so each row
                    // needs at least two subitems.
                    return String.CompareOrdinal(itemX.SubItems[1].Text, itemY.SubItems[1].Text);
                case 2:
                    // Reversed operands sort by descending frame rate: a row with 60 compared
                    // against one with 30 gives 30.CompareTo(60) < 0, so the 60 row comes first.
                    return ry.Layout.GetMaximalCommonFps().CompareTo(rx.Layout.GetMaximalCommonFps());
                case 3:
                    return rx.Layout.GetPriceFactor().CompareTo(ry.Layout.GetPriceFactor());
                default:
                    throw new ArgumentOutOfRangeException(nameof(columnIndex));
            }
        }
    }
}
