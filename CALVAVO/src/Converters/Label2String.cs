/*
 * Converter that turns a label into display text. A TextKey, given as parameter or value, is
 * wrapped in a KeyTextVM and converted again; a TextVM is translated for the binding culture; null
 * becomes an empty string; and any other value throws.
 */
using System;

using CALVAVO.Language;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.Converters
{
    public class Label2String : ConverterBase<Label2String>
    {

        public override Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter wins over the value. The recursive call passes a null parameter, so it
            // cannot recurse a second time.
            if (parameter is TextKey)
            {
                return this.Convert(new KeyTextVM((TextKey)parameter), targetType, null, culture);
            }
            if (value is TextKey)
            {
                return this.Convert(new KeyTextVM((TextKey)value), targetType, null, culture);
            }
            if (value is TextVM)
            {
                var result = (value as TextVM).Translate(culture);
                return result;
            }

            if (value == null)
            {
                return "";
            }

            throw new ArgumentException(String.Format("Label is an unsupported type"));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
