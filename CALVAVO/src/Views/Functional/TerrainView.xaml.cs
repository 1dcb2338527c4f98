/*
 * Hosts the terrain view and a multi-value converter that chooses a cell brush from four integer
 * inputs. The inputs are checked in priority order: edge, then either of two line values, then a
 * proximity width. If none of them is positive, the result is transparent. Proximity brushes are
 * red, with alpha growing with width, and each width's brush is cached in a static dictionary
 * shared by every use.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;


using CALVAVO.Common;
using CALVAVO.Language;
using CALVAVO.ViewModel;

namespace CALVAVO.Views.Functional
{
    /// <summary>
    /// Interaction logic for TerrainView.xaml
    /// </summary>
    public partial class TerrainView : UserControl
    {
        public TerrainView()
        {
            this.InitializeComponent();
        }
    }

    public class TerrainCoord2Color : MarkupExtension, IMultiValueConverter
    {
        public TerrainCoord2Color() { }
        /// <summary>
        /// XAML markup receives one static converter instance, created on first use.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            if (_converter == null) {
                _converter = new TerrainCoord2Color();
            }
            return _converter;
        }
        private static TerrainCoord2Color _converter = null;
        private static SolidColorBrush edgeBrush = new SolidColorBrush(Colors.Black);
        private static SolidColorBrush lineBrush = new SolidColorBrush(Colors.Blue);
        private static SolidColorBrush noBrush = new SolidColorBrush(Colors.Transparent);
        private static Dictionary<int, SolidColorBrush> proxDic = new Dictionary<int, SolidColorBrush>();

        /// <summary>
        /// values must hold at least four boxed Int32 entries, and a positive value in an earlier
        /// slot wins over later ones.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if ((Int32)values[0] > 0) {
                return edgeBrush;
            }
            if ((Int32)values[1] > 0 || (Int32)values[2] > 0) {
                return lineBrush;
            }
            if ((Int32)values[3] > 0) {
                int width = (Int32)values[3];
                if (proxDic.ContainsKey(width)) {
                    return proxDic[width];
                }
                // Alpha is width times 4, capped at 255. For example, width 10 gives alpha 40, and
                // any width of 64 or more gives opaque red.
                SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)Math.Min(255, width * 4), 255, 0, 0));
                proxDic.Add(width, brush);
                return brush;
                
            }
            return noBrush;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            // Only one-way conversion is supported, and converting back throws.
            throw new NotImplementedException();
        }
    }
}
