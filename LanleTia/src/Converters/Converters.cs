using LanleTia.Support;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LanleTia.Converters
{
    /// <summary>
    /// Returns a document's name, either as given or without its extension.
    /// </summary>
    class DocumentTitleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The first value is a name string and the second a bool; any other count of values
            // gives an empty title.
            if (values.Length == 2)
            {
                string name = values[0] as string; 
                // An unset binding value here is not a bool, so an empty title is returned.
                if (!(values[1] is bool))
                    return string.Empty;
                bool getName = (bool)values[1];
             
                if (getName)
                    return name;
                else
                    return Path.GetFileNameWithoutExtension(name);
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Convert a boolean to an index.
    /// </summary>
    class BoolToIndexConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // true maps to index 0 and false to index 1; ConvertBack reverses this, so the pair
            // round-trips.
            int result = (bool)value == true ? 0 : 1;
            return result;
        }
        
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)value == 0 ? true : false;
        }
    }
}
