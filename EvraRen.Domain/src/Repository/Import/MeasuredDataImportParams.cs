using System;

namespace EvraRen.Domain.Repository.Import
{
	/// <summary>
	/// The parameters of measured data import.
	/// </summary>
	public struct MeasuredDataImportParams
	{
		/// <summary>
		/// Pairs a range of measured data with a range of imported data.
		/// </summary>
		public Int32 MeasuredDataStartIndex;
		public Int32 MeasuredDataEndIndex;
		public Int32 ImportedDataStartIndex;
		public Int32 ImportedDataEndIndex;
	}
}
