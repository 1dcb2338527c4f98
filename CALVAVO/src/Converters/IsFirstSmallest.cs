/*
 * Multi-binding converter that yields true when the first value is no greater than any later value
 * and false otherwise; with no values, the binding target is left unchanged.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace CALVAVO.Converters
{
    public class IsFirstSmallest : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!values.Any())
            {
                return Binding.DoNothing;
            }
            var comparableFirst = values.First() as IComparable;

            foreach (var v in values.Skip(1))
            {
                var comparisonResult = comparableFirst.CompareTo(v);
                // A positive result means the first value is larger. Ties pass, so 3, 3, 5 gives
                // true and 3, 2 gives false.
                if (comparisonResult > 0)
                {
                    return false;
                }
            }
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
