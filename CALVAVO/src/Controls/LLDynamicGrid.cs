/*
 * Grid that discards its row and column definitions and rebuilds them from NumRows, NumColumns and
 * HeightList whenever any of these changes, and once at initialization. Rows get fixed pixel
 * heights taken from HeightList, and every column is sized to its content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;

namespace CALVAVO.Controls
{
    public class LLDynamicGrid : Grid
    {
        private const int TEXT_HGT = 15;

        public static readonly DependencyProperty NumColumnsProperty = DependencyProperty.Register("NumColumns", typeof(int), typeof(LLDynamicGrid), new UIPropertyMetadata(1, GridCellsChanged));
        public static readonly DependencyProperty NumRowsProperty = DependencyProperty.Register("NumRows", typeof(int), typeof(LLDynamicGrid), new UIPropertyMetadata(1, GridCellsChanged));
        /// <summary>
        /// The callback fires only when a different list instance is assigned; adding to or
        /// changing items in the current list does not rebuild the rows.
        /// </summary>
        public static DependencyProperty HeightListProperty = DependencyProperty.Register("HeightList", typeof(System.Collections.Generic.List<int>), typeof(LLDynamicGrid), new UIPropertyMetadata(null, GridCellsChanged));

        static void GridCellsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiCtrl = d as LLDynamicGrid;

            if (uiCtrl != null)
            {
                uiCtrl.RecreateGridCells();
            }
        }

        public int NumColumns
        {
            get { return (int)GetValue(NumColumnsProperty); }
            set { SetValue(NumColumnsProperty, value); }
        }

        public int NumRows
        {
            get { return (int)GetValue(NumRowsProperty); }
            set { SetValue(NumRowsProperty, value); }
        }

        public System.Collections.Generic.List<int> HeightList
        {
            get { return (System.Collections.Generic.List<int>)GetValue(HeightListProperty); }
            set { SetValue(HeightListProperty, value); }
        }

        private void RecreateGridCells()
        {
            // Definitions declared in markup are cleared along with the generated ones, so only
            // the three properties decide the layout.
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            UpdateLayout();

            for (var i = 0; i < NumRows; i++)
            {
                // Each listed height gets TEXT_HGT added. Rows past the list's end, or all rows
                // when the list is null, get 55. Example: HeightList {100} with NumRows 2 gives
                // rows of 115 and 55 pixels.
                int height = (HeightList == null || (HeightList.Count <= i))? 55 : HeightList[i] + TEXT_HGT;
                RowDefinitions.Add(new RowDefinition { Height = new GridLength(height , GridUnitType.Pixel) });
            }

            for (var i = 0; i < NumColumns; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            }

            UpdateLayout();
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            RecreateGridCells();
        }
    }
}
