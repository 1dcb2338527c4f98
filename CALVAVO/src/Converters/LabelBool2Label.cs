using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using CALVAVO.ViewModel.Text;

namespace CALVAVO.Converters
{
    /// <summary>
    /// Takes in a label followed by bool values; the result is the label only when all the bools are true, otherwise null.
    /// </summary>
    public class LabelBool2Label : IMultiValueConverter
    {

        /// <summary>
        /// Returns null on the first element after the label that is not a true bool, so a null or
        /// unset input also hides the label.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count()==0)
            {
                return null;
            }
             
            // The cast throws if the first value is not a TextVM or null.
            object theOutputValue = (TextVM)values[0];

            for (int i = 1; i < values.Length; ++i)
            {
                object boolValue = values[i];
                if (!(boolValue is bool))
                {
                    return null;
                }
                if( !((bool)boolValue) )
                {
                    return null;
                }
            }
            
            return theOutputValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
