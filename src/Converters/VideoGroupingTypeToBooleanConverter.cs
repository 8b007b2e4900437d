/*
 * Links a VideoGroupingKind binding to a set of toggle controls that each carry one kind as the
 * parameter. A control reads true when the bound kind equals its parameter, and checking the
 * control writes that kind back.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Evvinor.Plugin.DeviceVideo.Converters
{
    public class VideoGroupingTypeToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isGroupingType = false;
            VideoGroupingKind currentGrouping = (VideoGroupingKind)value;
            // Both casts unbox, so value and parameter must be boxed VideoGroupingKind values. A
            // string or null parameter throws here.
            VideoGroupingKind targetGrouping = (VideoGroupingKind)parameter;
            if (currentGrouping.Equals(parameter))
            {
                isGroupingType = true;
            }
            return isGroupingType;
        }

        /// <summary>
        /// Returns the parameter's kind for a checked button; an unchecked button writes nothing
        /// back. A bad parameter gives None.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value is treated like false.
            if (!(value is bool) || !(bool)value)
                return Binding.DoNothing;
            VideoGroupingKind returnValue = VideoGroupingKind.None;
            try
            {
                returnValue = (VideoGroupingKind)parameter;
            }
            catch
            {

            }

            return returnValue;
        }
    }
}
