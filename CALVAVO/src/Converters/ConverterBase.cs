using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace CALVAVO.Converters
{
    /// <summary>
    /// Base of the converters that XAML may use as a markup extension as well as a resource, e.g.
    /// Converter={conv:Label2String}; the markup extension gives one shared instance per converter
    /// type.
    /// </summary>
    public abstract class ConverterBase<T> : MarkupExtension, IValueConverter where T : class, new()
    {
        private static T _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new T());
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
