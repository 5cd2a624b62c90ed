/*
 * Chooses the export range (entire, selected or marked slice), and each value is shown through a
 * localized description key.
 */
using System.ComponentModel;
using Globalization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository.Export
{
	[TypeConverter(typeof(DescriptionEnumConverter))]
	public enum AreaExportSourceType
	{
		[LocalizedDescription("entireRange")]
		EntireRange,

		[LocalizedDescription("selectedRange")]
		SelectedRange,

		[LocalizedDescription("markedSlice")]
		MarkedSlice
	}
}
