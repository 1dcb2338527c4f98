using System;
using System.Windows;
using System.Windows.Data;
using CALVAVO.Model;


using log4net;

namespace CALVAVO.Converters
{
    /// <summary>
    /// Picks a DataTemplate resource for a ladder grid cell by its type and width.
    /// </summary>
    public class LLCellType2Image : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var type = LadderCellType.Horizontal;
            int width = 40;
            string imageWidth = string.Empty;

            if (values[0] is LadderCellType)
            { type = (LadderCellType)values[0]; }
            if (values[1] is int)
            { width = ((int)values[1] - 15); }

            string key = string.Empty;

            switch (type)
            {
                case LadderCellType.TopT:

                        // A width suffix is added only above 40, e.g. "LLTopT60"; each such width
                        // needs its own resource.
                        if (width > 40)
                            imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "LLTopT", imageWidth);

                    break;

                case LadderCellType.LeftT: 

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "LLLeftT", imageWidth);

                    break;

                case LadderCellType.RightT:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "LLRightT", imageWidth);

                    break;

                case LadderCellType.LeftElbow:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "LLLeftElbow", imageWidth);

                    break;

                case LadderCellType.RightElbow:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "LLRightElbow", imageWidth);

                    break;

                case LadderCellType.Horizontal: 

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "LLHorizontal", imageWidth);

                    break;

                case LadderCellType.Vertical:

                    if (width > 40)
                        imageWidth = width.ToString();
                    key = string.Format("{0}{1}", "LLVertical", imageWidth);

                    break;


            }

            // Cell types with no case map to no symbol.
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            try
            {
                // Null when the key has no resource; the catch covers a missing
                // Application.Current.
                return (DataTemplate)Application.Current.TryFindResource(key);
            }
            catch (NullReferenceException)
            {
                return null;
            }

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
