using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace SyviZo.Helpers
{
    /// <summary>
    /// Shows a date as dd-MMM-yyyy, as the split output file names do.
    /// </summary>
    public class DateToStringConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is DateTime date ? date.ToString("dd-MMM-yyyy") : value;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
