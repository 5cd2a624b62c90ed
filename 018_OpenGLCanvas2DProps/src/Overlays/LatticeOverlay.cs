using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvasBase;

namespace OpenGLCanvas2DProps.Overlays
{
    /// <summary>
    /// A measuring lattice (030's metrology tool): points[row, column] are its nodes, null where a
    /// node lies off the view. Each row and each column is drawn as a line through its nodes: the
    /// axes through the origin node, the limiting lines and the regular lines each in a colour of
    /// their own. Skipped rows and columns (limiting lines inserted between regular ones) are drawn
    /// only as limiting lines.
    /// </summary>
    public sealed class LatticeOverlay : GLSceneOverlayBase
    {
        private readonly ManagedGenericArrayBuffer _vbo = new ManagedGenericArrayBuffer();
        private readonly ManagedElementArrayBuffer[] _ebos = { new ManagedElementArrayBuffer(), new ManagedElementArrayBuffer(), new ManagedElementArrayBuffer() };
        private float[] _vertices = new float[0];
        private uint[][] _indices = { new uint[0], new uint[0], new uint[0] };
        private readonly List<KeyValuePair<PointF, string>> _labels = new List<KeyValuePair<PointF, string>>();
        private bool _dataChanged;

        public LatticeOverlay(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
            LineColor = Color.FromArgb(160, Color.LightGray);
            AxisColor = Color.Yellow;
            LimitColor = Color.Red;
        }

        public Color LineColor { get; set; }
        public Color AxisColor { get; set; }
        public Color LimitColor { get; set; }

        /// <param name="points">The nodes, [row, column]; null where a node is not shown.</param>
        /// <param name="originRow">The row of the x axis.</param>
        /// <param name="originColumn">The column of the y axis.</param>
        /// <param name="limitColumns">Columns that are limiting lines.</param>
        /// <param name="limitRows">Rows that are limiting lines.</param>
        /// <param name="skipColumns">Columns that are no regular lines.</param>
        /// <param name="skipRows">Rows that are no regular lines.</param>
        /// <param name="columnValues">The value of each column, its label.</param>
        /// <param name="rowValues">The value of each row, its label.</param>
        /// <param name="showLabels">Whether the values are written beside the axes.</param>
        public void SetData(PointF?[,] points, int originRow, int originColumn, int[] limitColumns, int[] limitRows,
            int[] skipColumns, int[] skipRows, float[] columnValues, float[] rowValues, bool showLabels)
        {
            int rows = points.GetLength(0), columns = points.GetLength(1);
            var vertices = new List<float>();
            var vertexIndex = new int[rows, columns];
            for (int j = 0; j < rows; j++)
            {
                for (int i = 0; i < columns; i++)
                {
                    vertexIndex[j, i] = -1;
                    if (points[j, i] == null)
                        continue;
                    vertexIndex[j, i] = vertices.Count / 2;
                    vertices.Add(points[j, i].Value.X);
                    vertices.Add(points[j, i].Value.Y);
                }
            }

            // 0: regular lines, 1: axes, 2: limiting lines (drawn last, on top)
            var indices = new[] { new List<uint>(), new List<uint>(), new List<uint>() };
            for (int j = 0; j < rows; j++)
            {
                int level = limitRows.Contains(j) ? 2 : j == originRow ? 1 : skipRows.Contains(j) ? -1 : 0;
                for (int i = 0; level >= 0 && i + 1 < columns; i++)
                    AddSegment(indices[level], vertexIndex[j, i], vertexIndex[j, i + 1]);
            }
            for (int i = 0; i < columns; i++)
            {
                int level = limitColumns.Contains(i) ? 2 : i == originColumn ? 1 : skipColumns.Contains(i) ? -1 : 0;
                for (int j = 0; level >= 0 && j + 1 < rows; j++)
                    AddSegment(indices[level], vertexIndex[j, i], vertexIndex[j + 1, i]);
            }

            _labels.Clear();
            if (showLabels)
            {
                for (int i = 0; i < columns && originRow >= 0 && originRow < rows; i++)
                {
                    if (points[originRow, i] != null && !skipColumns.Contains(i) && i < columnValues.Length)
                        _labels.Add(new KeyValuePair<PointF, string>(points[originRow, i].Value, columnValues[i].ToString("0.###")));
                }
                for (int j = 0; j < rows && originColumn >= 0 && originColumn < columns; j++)
                {
                    if (j != originRow && points[j, originColumn] != null && !skipRows.Contains(j) && j < rowValues.Length)
                        _labels.Add(new KeyValuePair<PointF, string>(points[j, originColumn].Value, rowValues[j].ToString("0.###")));
                }
            }

            _vertices = vertices.ToArray();
            _indices = indices.Select(list => list.ToArray()).ToArray();
            _dataChanged = true;
            AutoRefreshWindow();
        }

        private static void AddSegment(List<uint> indices, int first, int second)
        {
            if (first < 0 || second < 0)
                return;
            indices.Add((uint)first);
            indices.Add((uint)second);
        }

        protected override void DoRender()
        {
            if (_dataChanged)
            {
                // The buffers are GL objects, so they are filled here on the render-context thread.
                float z = RenderService.ZIndex;
                var vertices = new float[_vertices.Length / 2 * 3];
                for (int k = 0; k < _vertices.Length / 2; k++)
                {
                    vertices[3 * k] = _vertices[2 * k];
                    vertices[3 * k + 1] = _vertices[2 * k + 1];
                    vertices[3 * k + 2] = z;
                }
                _vbo.Reallocate(vertices.Length);
                _vbo.LoadVertices(vertices, 3, 0);
                for (int level = 0; level < _ebos.Length; level++)
                    _ebos[level].LoadIndices(_indices[level]);
                _dataChanged = false;
            }
            RenderService.RenderLattice(_vbo, _ebos, new[] { LineColor, AxisColor, LimitColor }, new[] { 1f, 2f, 2f });

            if (UserInteractive.RenderingSettings.HideLabels)
                return;
            foreach (KeyValuePair<PointF, string> label in _labels)
            {
                SizeF size = RenderService.GetTextSize(NamedMarker.FontType, label.Value);
                RenderService.RenderTextWithBackground(NamedMarker.FontType, label.Value,
                    RenderService.PositionTextAsLabelToPoint(UserInteractive.RenderingSettings, label.Key, size, 2f, true), AxisColor, size);
            }
        }

        protected override void Destroy()
        {
            UserInteractive.RunOnRCThread(() =>
            {
                _vbo.Dispose();
                foreach (ManagedElementArrayBuffer ebo in _ebos)
                    ebo.Dispose();
            });
        }
    }
}
