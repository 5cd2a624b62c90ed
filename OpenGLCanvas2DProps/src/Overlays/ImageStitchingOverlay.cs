using System;
using System.Collections.Generic;
using System.Drawing;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;

namespace OpenGLCanvas2DProps.Overlays
{
    /// <summary>
    /// Shows several images side by side or stitched into one scene (030's merged multi-camera
    /// view). Each image is drawn over a grid: node [row, column] lies at start + (column -
    /// origin.X) * stepX + (row - origin.Y) * stepY and samples its image at the node's texture
    /// coordinates; a cell is drawn where all four corners have one. The overlay is active while
    /// any image has a texture.
    /// </summary>
    public sealed class ImageStitchingOverlay : ImageOverlayBase
    {
        private sealed class StitchedImage
        {
            public CountedRef<ManagedTexture> Texture;
            public float[] Positions = new float[0];
            public float[] TexCoords = new float[0];
        }

        private readonly List<StitchedImage> _images = new List<StitchedImage>();
        private readonly ManagedGenericArrayBuffer _vbo = new ManagedGenericArrayBuffer();

        public ImageStitchingOverlay(IUserInteractive userInteraction, bool autoRefresh, int imageCount)
            : base(userInteraction, autoRefresh)
        {
            Reinit(imageCount);
        }

        public override bool Active
        {
            get { return _images.Exists(image => image.Texture != null); }
        }

        /// <summary>
        /// Drops every image and its grid and makes room for imageCount new ones.
        /// </summary>
        public void Reinit(int imageCount)
        {
            foreach (StitchedImage image in _images)
                RemoveTextureIfAny(image);
            _images.Clear();
            for (int i = 0; i < imageCount; i++)
                _images.Add(new StitchedImage());
            UpdateMetrics();
            AutoRefreshWindow();
        }

        public CountedRef<ManagedTexture> GetImageTexture(int index)
        {
            return _images[index].Texture;
        }

        public void SetImageTexture(int index, CountedRef<ManagedTexture> texture)
        {
            StitchedImage image = _images[index];
            // The new handle is taken before the old one is released: both may share one texture.
            CountedRef<ManagedTexture> copy = texture != null ? texture.Copy() : null;
            RemoveTextureIfAny(image);
            image.Texture = copy;
            UpdateMetrics();
            AutoRefreshWindow();
        }

        /// <summary>
        /// The grid of one image whose rows run along the perpendicular of step (step rotated by
        /// a quarter turn: (-step.Y, step.X)).
        /// </summary>
        public void SetImageGridData(int index, PointF?[,] texCoords, Point gridOrigin, PointF startPoint, PointF step)
        {
            SetImageGridData(index, texCoords, gridOrigin, startPoint, step, new PointF(-step.Y, step.X));
        }

        public void SetImageGridData(int index, PointF?[,] texCoords, Point gridOrigin, PointF startPoint, PointF stepX, PointF stepY)
        {
            var positions = new List<float>();
            var uvs = new List<float>();
            int rows = texCoords.GetLength(0), columns = texCoords.GetLength(1);
            for (int j = 0; j + 1 < rows; j++)
            {
                for (int i = 0; i + 1 < columns; i++)
                {
                    PointF? c00 = texCoords[j, i], c01 = texCoords[j, i + 1], c10 = texCoords[j + 1, i], c11 = texCoords[j + 1, i + 1];
                    if (c00 == null || c01 == null || c10 == null || c11 == null)
                        continue;
                    // Two triangles per cell: (00, 10, 01) and (01, 10, 11).
                    AddNode(positions, uvs, c00.Value, NodePosition(i, j, gridOrigin, startPoint, stepX, stepY));
                    AddNode(positions, uvs, c10.Value, NodePosition(i, j + 1, gridOrigin, startPoint, stepX, stepY));
                    AddNode(positions, uvs, c01.Value, NodePosition(i + 1, j, gridOrigin, startPoint, stepX, stepY));
                    AddNode(positions, uvs, c01.Value, NodePosition(i + 1, j, gridOrigin, startPoint, stepX, stepY));
                    AddNode(positions, uvs, c10.Value, NodePosition(i, j + 1, gridOrigin, startPoint, stepX, stepY));
                    AddNode(positions, uvs, c11.Value, NodePosition(i + 1, j + 1, gridOrigin, startPoint, stepX, stepY));
                }
            }
            _images[index].Positions = positions.ToArray();
            _images[index].TexCoords = uvs.ToArray();
            UpdateMetrics();
            AutoRefreshWindow();
        }

        private static PointF NodePosition(int column, int row, Point gridOrigin, PointF startPoint, PointF stepX, PointF stepY)
        {
            int i = column - gridOrigin.X, j = row - gridOrigin.Y;
            return new PointF(startPoint.X + i * stepX.X + j * stepY.X, startPoint.Y + i * stepX.Y + j * stepY.Y);
        }

        private static void AddNode(List<float> positions, List<float> uvs, PointF texCoord, PointF position)
        {
            positions.Add(position.X);
            positions.Add(position.Y);
            uvs.Add(texCoord.X);
            uvs.Add(texCoord.Y);
        }

        /// <summary>
        /// The overlay's extent is the bounding box of the grids of the images shown.
        /// </summary>
        private void UpdateMetrics()
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (StitchedImage image in _images)
            {
                if (image.Texture == null)
                    continue;
                for (int k = 0; k + 1 < image.Positions.Length; k += 2)
                {
                    minX = Math.Min(minX, image.Positions[k]);
                    maxX = Math.Max(maxX, image.Positions[k]);
                    minY = Math.Min(minY, image.Positions[k + 1]);
                    maxY = Math.Max(maxY, image.Positions[k + 1]);
                }
            }
            if (minX > maxX)
            {
                OverlaySize = Size.Empty;
                return;
            }
            // Same half-unit convention as ImageOverlay: TopLeft is the first texel centre.
            TopLeft = new PointF(minX + 0.5f, minY + 0.5f);
            OverlaySize = new Size((int)Math.Ceiling(maxX - minX - 1), (int)Math.Ceiling(maxY - minY - 1));
        }

        private void RemoveTextureIfAny(StitchedImage image)
        {
            if (image.Texture != null)
            {
                image.Texture.Dispose();
                image.Texture = null;
            }
        }

        protected override void RenderImage()
        {
            float z = RenderService.ZIndex;
            foreach (StitchedImage image in _images)
            {
                if (image.Texture == null || image.Positions.Length == 0)
                    continue;
                int nodes = image.Positions.Length / 2;
                var vertices = new float[nodes * 3];
                for (int k = 0; k < nodes; k++)
                {
                    vertices[3 * k] = image.Positions[2 * k];
                    vertices[3 * k + 1] = image.Positions[2 * k + 1];
                    vertices[3 * k + 2] = z;
                }
                _shader.SetUniformSampler2D("image", image.Texture.Value.Identifier, 0);
                _vbo.Reallocate(vertices.Length + image.TexCoords.Length);
                _vbo.LoadVertices(vertices, 3, 0);
                _vbo.LoadTextureCoords(image.TexCoords, vertices.Length);
                _vbo.Render(GLPrimitiveType.GL_TRIANGLES);
            }
        }

        protected override void Destroy()
        {
            foreach (StitchedImage image in _images)
                RemoveTextureIfAny(image);
            UserInteractive.RunOnRCThread(() => _vbo.Dispose());
            base.Destroy();
        }
    }
}
