// Stand-in for the host program's content-manager converters: the group names of the thumbnail
// view (a video's day, month or year, or its folder).
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;

namespace Evvinor.Interface.ContentManager
{
    public abstract class GroupingDateConverter : IValueConverter
    {
        private readonly string _format;

        protected GroupingDateConverter(string format)
        {
            _format = format;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
                return ((DateTime)value).ToString(_format, culture);
            return "Unknown date";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

    public class GroupingTypeToDayConverter : GroupingDateConverter
    {
        public GroupingTypeToDayConverter() : base("yyyy-MM-dd") { }
    }

    public class GroupingTypeToMonthConverter : GroupingDateConverter
    {
        public GroupingTypeToMonthConverter() : base("yyyy-MM") { }
    }

    public class GroupingTypeToYearConverter : GroupingDateConverter
    {
        public GroupingTypeToYearConverter() : base("yyyy") { }
    }

    public class GroupingTypeToFolderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value as string;
            return string.IsNullOrEmpty(path) ? string.Empty : Path.GetDirectoryName(path);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
