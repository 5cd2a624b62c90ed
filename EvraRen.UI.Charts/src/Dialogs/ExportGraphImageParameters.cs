/*
 * Holds the width, height and background color of an exported chart image; the export dialog shows
 * it in a property grid, where the attributes supply localized names and descriptions.
 */
using System.Drawing;
using EvraRen.UI.Charts.Properties;

namespace EvraRen.UI.Charts.Dialogs
{
	class ExportGraphImageParameters
	{
		public ExportGraphImageParameters(int width, int height, Color backColor)
		{
			Width = width;
			Height = height;
			BackColor = backColor;
		}

		[LocalizedDisplayName("Width")]
		[LocalizedDescription("ImageWidth")]
		public int Width { get; set; }

		[LocalizedDisplayName("Height")]
		[LocalizedDescription("ImageHeight")]
		public int Height { get; set; }

		[LocalizedDisplayName("Background")]
		[LocalizedDescription("BackgroundDesc")]
		public Color BackColor { get; set; }
	}
}
