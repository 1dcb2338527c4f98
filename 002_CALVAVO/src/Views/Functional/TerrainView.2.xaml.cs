using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CALVAVO.Views.Functional
{
    /// <summary>
    /// Interaction logic for TerrainView.xaml
    /// </summary>
    public partial class TerrainView : UserControl
    {
        public TerrainView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Color converter for terrain cells.
    /// </summary>
    public class TerrainCoord2Color : System.Windows.Markup.MarkupExtension, System.Windows.Data.IMultiValueConverter
    {
        public TerrainCoord2Color()
        {
        }

        /// <summary>
        /// Every XAML use gets one shared instance, created on first use and reused after.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
                _converter = new TerrainCoord2Color();

            return _converter;
        }

        #region IMultiValueConverter Members

        /// <summary>
        /// Expects at least four boxed ints; a shorter array or a non-int value throws. The first
        /// positive value wins: edge, then either line value, then proximity, else transparent.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)values[0] > 0)
                return edgeBrush;
            else if ((int)values[1] > 0 || (int)values[2] > 0)
                return lineBrush;
            else if ((int)values[3] > 0)
            {
                int proxCode = (int)values[3];

                // One brush is built per proximity code and kept in a static cache shared by all
                // uses, with no locking.
                if (proxDic.ContainsKey(proxCode))
                    return proxDic[proxCode];

                // Alpha rises by four per code step and caps at 255, so code 10 gives alpha 40 and
                // 64 or more gives full red.
                Byte Level = (Byte)Math.Min(255, proxCode * 4);
                SolidColorBrush result = new SolidColorBrush(Color.FromArgb(Level, 0xFF, 0x00, 0x00));
                proxDic.Add(proxCode, result);

                return result;
            }
            else
                return noBrush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The colouring is one-way; there is no way back from a brush to cell values.
            throw new NotSupportedException();
        }
        #endregion

        #region Static Helpers
        private static TerrainCoord2Color _converter = null;
        private static SolidColorBrush edgeBrush = new SolidColorBrush(Colors.Black);
        private static SolidColorBrush lineBrush = new SolidColorBrush(Colors.Blue);
        private static SolidColorBrush noBrush = new SolidColorBrush(Colors.Transparent);
        private static Dictionary<int, SolidColorBrush> proxDic = new Dictionary<int, SolidColorBrush>();
        #endregion
    }
}
