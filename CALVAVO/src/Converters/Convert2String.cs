using System;
using System.Globalization;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.Converters
{
    /// <summary>
    /// Shows a value as text in the binding's culture: a TextVM is translated, a TextKey is
    /// translated through its KeyTextVM, and the values that have a TextVM factory (ModuleType,
    /// ElementType, CultureInfo) go through it. Any other value shows its ToString, null shows nothing.
    /// </summary>
    public class Convert2String : ConverterBase<Convert2String>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            var textVM = ToTextVM(value);
            if (textVM != null)
            {
                return textVM.Translate(culture);
            }

            return value.ToString();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The text a value shows as; null for null and for a value with no text of its own.
        /// </summary>
        public static TextVM ToTextVM(object value)
        {
            if (value is TextVM)
            {
                return (TextVM)value;
            }
            if (value is TextKey)
            {
                return new KeyTextVM((TextKey)value);
            }
            if (value is ModuleType)
            {
                return TextVM.FromModuleType((ModuleType)value);
            }
            if (value is ElementType)
            {
                return TextVM.FromElementType((ElementType)value);
            }
            if (value is CultureInfo)
            {
                return TextVM.FromCultureInfo((CultureInfo)value);
            }

            return null;
        }
    }
}
