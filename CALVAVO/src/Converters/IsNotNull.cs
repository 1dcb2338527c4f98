/*
 * Value converter built on ConverterBase that yields a boxed bool: true for any non-null value,
 * including an empty string or zero. Converting back throws.
 */
using System;
namespace CALVAVO.Converters
{
    public class IsNotNull :ConverterBase<IsNotNull>
    {
        public IsNotNull()
        {
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
