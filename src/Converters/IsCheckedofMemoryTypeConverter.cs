/*
 * Converts between one EMemoryType value and the checked state of several buttons, each of which
 * carries a fixed string parameter naming one memory location. Convert reports true only for the
 * button whose parameter names the bound value. ConvertBack turns a button's true state back into
 * the enum member tied to that parameter. Both directions use the same six parameter strings,
 * compared exactly and case-sensitively, so the two external names must keep their lowercase first
 * letter in both methods and in the markup that supplies the parameter.
 */
using System;
using System.Windows.Data;
using Evvinor.Plugin.DeviceCommonLib;

namespace Evvinor.Plugin.DeviceVideo.Converters
{
    public class IsCheckedofMemoryTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-EMemoryType value falls through to the final false, so every button
            // shows unchecked.
            if (value != null && value is EMemoryType)
            {
                string pStringParam = null;
                // A missing or non-string parameter cannot name a location, so the button shows
                // unchecked.
                if (parameter != null && parameter is String)
                { pStringParam = parameter.ToString(); }
                else
                { return false; }

                // Each case checks the parameter against one spelling. For example, INTERNAL_2
                // with "Internal_2" gives true, while INTERNAL_2 with "internal_2" or "Total"
                // gives false, because String.Equals compares ordinally and case-sensitively.
                switch ((EMemoryType)value)
                {
                    case EMemoryType.TOTAL:
                        if (pStringParam.Equals("Total"))
                        { return true; }

                        return false;

                    case EMemoryType.INTERNAL:
                        if (pStringParam.Equals("Internal_1"))
                        { return true; }

                        return false;

                    case EMemoryType.INTERNAL_2:
                        if (pStringParam.Equals("Internal_2"))
                        { return true; }

                        return false;

                    case EMemoryType.INTERNAL_3:
                        if (pStringParam.Equals("Internal_3"))
                        { return true; }

                        return false;

                    case EMemoryType.EXTERNAL_1:
                        if (pStringParam.Equals("external_1"))
                        { return true; }

                        return false;

                    case EMemoryType.EXTERNAL_2:
                        if (pStringParam.Equals("external_2"))
                        { return true; }

                        return false;

                    // Enum members that have no case here leave every button unchecked.
                    default:
                        return false;

                }

            }

            return false;
        }

        /// <summary>
        /// Only a true value produces a memory type; false or an unknown parameter leaves the
        /// bound memory type as it is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string pStringParam = null;
            // Without a string parameter there is no location to write, so the bound value is left
            // untouched.
            if (parameter != null && parameter is String)
            { pStringParam = parameter.ToString(); }
            else
            { return Binding.DoNothing; }
            

            // Binding.DoNothing on false keeps the button being unchecked from overwriting the
            // location chosen by the button that became checked.
            if (pStringParam.Equals("Total"))
            {
                // A null or non-Boolean value is handled like false and reaches Binding.DoNothing
                // at the end.
                if (value != null && value is Boolean)
                {
                    Boolean pBool = (Boolean)value;
                    if (pBool == true)
                    {
                        return EMemoryType.TOTAL;
                    }
                }
            }
            else if (pStringParam.Equals("Internal_1"))
            {
                if (value != null && value is Boolean)
                {
                    Boolean pBool = (Boolean)value;
                    if (pBool == true)
                    {
                        return EMemoryType.INTERNAL;
                    }
                }
            }
            else if (pStringParam.Equals("Internal_2"))
            {
                if (value != null && value is Boolean)
                {
                    Boolean pBool = (Boolean)value;
                    if (pBool == true)
                    {
                        return EMemoryType.INTERNAL_2;
                    }
                }
            }
            else if (pStringParam.Equals("Internal_3"))
            {
                if (value != null && value is Boolean)
                {
                    Boolean pBool = (Boolean)value;
                    if (pBool == true)
                    {
                        return EMemoryType.INTERNAL_3;
                    }
                }
            }
            else if (pStringParam.Equals("external_1"))
            {
                if (value != null && value is Boolean)
                {
                    Boolean pBool = (Boolean)value;
                    if (pBool == true)
                    {
                        return EMemoryType.EXTERNAL_1;
                    }
                }
            }
            else if (pStringParam.Equals("external_2"))
            {
                if (value != null && value is Boolean)
                {
                    Boolean pBool = (Boolean)value;
                    if (pBool == true)
                    {
                        return EMemoryType.EXTERNAL_2;
                    }
                }
            }
            else
            { return Binding.DoNothing;  }

            // For example, parameter "Total" with value false ends here.
            return Binding.DoNothing;
        }
    }
}
