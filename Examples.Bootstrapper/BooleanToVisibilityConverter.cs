using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Examples.Bootstrapper
{
    /// <summary>
    /// Maps a bool to Visibility; false gives Collapsed unless UseHidden is set.
    /// </summary>
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
       
        // <summary>
        // Set this to true to reverse the converted value
        // </summary>
        public bool IsReversed { get; set; }

        // <summary>
        // Set this to true to use Hidden as a default, instead of Collapsed
        // </summary>
        public bool UseHidden { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null converts to false; a value not convertible to bool throws.
            var booleanVisibility = System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);

            if (IsReversed)
            {
                booleanVisibility = !booleanVisibility;
            }

            return booleanVisibility 
                ? Visibility.Visible
                : UseHidden ? Visibility.Hidden : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a two-way binding would throw here.
            throw new NotSupportedException();
        }
    }
}
