/*
 * Formats a module's slot number as "M" followed by the number, so slot 3 becomes "M3". With the
 * parameter "model", it also appends the module type text after a colon.
 */
using System;
using System.Windows.Data;
using CALVAVO.Model;

namespace CALVAVO.Converters
{
	public class ModuleSlotNumber2String : IValueConverter
	{
		#region IValueConverter Members

		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			if (value == null) {
				return "";
			}
			int slotnumber = 0;
			if (value is Module) {
				slotnumber = ((Module) value).SlotNumber;
			}
			else if (value is int) {
				slotnumber = (int) value;
			}
			else if (!int.TryParse( value.ToString(), out slotnumber )) {
				return "";
			}

			// The model form needs an actual Module value; a bare number ignores the parameter.
			if (parameter != null && parameter.ToString() == "model" && value is Module) {
				object typeName = new Convert2String().Convert( (value as Module).ModuleType, typeof(string),null, culture );
				return string.Format( "M{0}:{1}", slotnumber, typeName );
			}
			else if (slotnumber == 0) {
				return "M0";
			}
			return $"M{slotnumber}";
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
