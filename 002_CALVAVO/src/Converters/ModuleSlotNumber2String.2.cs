using System;
using System.Windows.Data;
using CALVAVO.Model;

namespace CALVAVO.Converters
{
    /// <summary>
    /// Converts modules or slot numbers to strings with a M followed by the slot number.
    /// </summary>
    public class ModuleSlotNumber2String : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Null or text that is not a whole number gives an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            var originalValue = 0;

            if (value is Module)
            {
                // A Module supplies its slot number; other values are read as an int or parsed
                // from text.
                originalValue = ((Module)value).SlotNumber;
            }
            else if (value is int)
            {
                originalValue = (int)value;
            }
            else if (!int.TryParse(value.ToString(), out originalValue))
            {
                return "";
            }

            // The "model" parameter adds the module type only for a Module value, e.g. "M3:"
            // followed by the type text.
            if (parameter != null && parameter.ToString() == "model" && value is Module)
            {
                var moduleType = new Convert2String().Convert((value as Module).ModuleType, typeof(string), null, culture);
                return String.Format("M{0}:{1}", originalValue, moduleType);
            }

            if (originalValue == 0)
            {
                return "M0";
            }
            return "M" + originalValue.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
