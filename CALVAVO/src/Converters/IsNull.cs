/*
 * Counterpart of the non-null check, built on ConverterBase, that yields true only when the bound
 * value is null. Converting back throws.
 */
using System;
namespace CALVAVO.Converters
{
    public class IsNull : ConverterBase<IsNull>
    {
        public IsNull()
        {
        }


        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
