using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace EvraRen.Domain.DataTypes.GraphData
{
    /// <summary>
    /// Lets a property grid pick a series identifier from the series the open project offers
    /// (<see cref="UpdateAvailableSeries"/>), shown by name.
    /// </summary>
    public class SeriesIdentifierTypeConverter : TypeConverter
    {
        /// <summary>
        /// Shared by every instance and empty until the first update, so the grid offers no choice
        /// before then.
        /// </summary>
        private static GraphDataSeriesIdentifier[] _availableSeries = new GraphDataSeriesIdentifier[0];

        public static void UpdateAvailableSeries(IEnumerable<GraphDataSeriesIdentifier> series)
        {
            _availableSeries = series.ToArray();
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        /// <summary>
        /// Only the listed series can be picked, and no free text is accepted as a value.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(_availableSeries);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var name = value as string;
            if (name == null)
                return base.ConvertFrom(context, culture, value);
            // Matches by ToString and takes the first hit. A name not on offer gives a new
            // identifier instead of null.
            return _availableSeries.FirstOrDefault(item => item.ToString() == name) ?? new GraphDataSeriesIdentifier();
        }
    }
}
