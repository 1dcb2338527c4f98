/*
 * Picks a DataTemplate resource for a ladder cell from its cell type and a pixel width, for use in
 * a multi-binding. The template key is a fixed prefix for each cell type, followed by the adjusted
 * width only when that width is above 40.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CALVAVO.Model;

namespace CALVAVO.Converters
{
	public class LLCellType2Image : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// When a bound value has the wrong type, defaults apply: the cell draws as Horizontal,
			// and width 40 adds no suffix.
			LadderCellType type = LadderCellType.Horizontal;
			int width = 40;
			string widthExt = string.Empty;
			if (values[ 0 ] is LadderCellType) {
				type = (LadderCellType) values[ 0 ];
			}
			if (values[ 1 ] is int) {
				// The bound width is reduced by 15 before the suffix is chosen; for example 70
				// becomes 55 and selects "LLTopT55", while 55 becomes 40 and selects plain
				// "LLTopT".
				width = (int) values[ 1 ] - 15;
			}
			string imageResourceName = string.Empty;
			switch (type) {
				case LadderCellType.TopT:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"LLTopT{widthExt}";
					break;
				case LadderCellType.LeftT:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"LLLeftT{widthExt}";
					break;
				case LadderCellType.RightT:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"LLRightT{widthExt}";
					break;
				case LadderCellType.LeftElbow:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"LLLeftElbow{widthExt}";
					break;
				case LadderCellType.RightElbow:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"LLRightElbow{widthExt}";
					break;
				case LadderCellType.Horizontal:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"LLHorizontal{widthExt}";
					break;
				case LadderCellType.Vertical:
					if (width > 40) widthExt = width.ToString();
					imageResourceName = $"LLVertical{widthExt}";
					break;
			}
			// A cell type with no case here leaves the key empty and yields no template.
			if (string.IsNullOrEmpty(imageResourceName)) {
				return null;
			}

			try {
				// TryFindResource gives null for a missing key; a null Application.Current throws
				// NullReferenceException, which is caught so that null is returned.
				var result = (DataTemplate)Application.Current.TryFindResource( imageResourceName );
				return result;

			} catch (NullReferenceException) {
				// do nothing
			}

			return null;
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
