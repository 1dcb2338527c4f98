/*
 * Chooses the Monitored or NonMonitored image for a bool and builds an ImageSource from an
 * application pack URI on each call.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace CALVAVO.Converters
{
	public class MonitoredCancelBool2ImageSource : IValueConverter
	{
		#region IValueConverter Members

		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			bool returnValue = false;
			if (value is bool) {
				returnValue = (bool) value;
			}
			else if (value != null) {
				if (!bool.TryParse( value.ToString(), out returnValue )) {
					throw new ArgumentException( "value can not be converted to bool" );
				}
			}

			string imageName = "";

			if (returnValue) {
				imageName = "/Images/Monitored.png";
			}
			else {
				imageName = "/Images/NonMonitored.png";
			}

			string uriString = $"pack://application:,,,{imageName}";
			var converter = new ImageSourceConverter();
			var image = (ImageSource) converter.ConvertFromString( uriString );
			return image;
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
