/*
 * Value converter that tests whether the bound value is an instance of the Type passed as the
 * converter parameter, yielding false for a null value, a null parameter or a parameter that is
 * not a Type.
 */
using System;
using System.Windows.Data;

namespace CALVAVO.Converters
{
    public class IsOfType : IValueConverter
    {
        public IsOfType()
        {
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
            {
                return false;
            }

            if (value == null)
            {
                return false;
            }

            if (!(parameter is Type))
            {
                return false;
            }

            var expectedType = (Type)parameter;
            var originalType = value.GetType();
            // Subclasses and implemented interfaces also match, so a base-class parameter accepts
            // derived values.
            var result = expectedType.IsAssignableFrom(originalType);

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
