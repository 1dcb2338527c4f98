/*
 * Grid whose row and column counts follow the NumRows and NumColumns properties. OnInitialized
 * snapshots the definitions declared in markup and enables rebuilding. After that, each change to
 * NumRows, NumColumns or ColumnsAutoSize calls RecreateGridCells, which grows or trims the
 * definition collections at their end. Growth reuses a declared definition at the same index where
 * one exists, and otherwise adds a new star-sized row or a star- or auto-sized column.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;

namespace CALVAVO.Controls
{
    public class DynamicGrid : Grid
    {
        /// <summary>
        /// Snapshots of the markup-declared definitions, taken once in OnInitialized and empty
        /// until then; entry i is reused as row or column i when the grid grows.
        /// </summary>
        private ColumnDefinition[] _originalColumnDefinitions = new ColumnDefinition[] { };
        private RowDefinition[] _originalRowDefinitions = new RowDefinition[] { };
        /// <summary>
        /// False until OnInitialized, and RecreateGridCells returns early before that, so counts
        /// set during markup parsing take effect only at initialization.
        /// </summary>
        private bool _isInitalized;

        public static readonly DependencyProperty ColumnsAutoSizeProperty = DependencyProperty.Register("ColumnsAutoSize", typeof(bool), typeof(DynamicGrid), new UIPropertyMetadata(false, ColumnsAutoSizeChanged));

        private static void ColumnsAutoSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiCtrl = d as DynamicGrid;

            if (uiCtrl != null)
            {
                // Columns are cleared so every column is rebuilt under the new sizing. Declared
                // columns come back with their own widths, and only the columns past them take the
                // Auto or Star width.
                uiCtrl.ColumnDefinitions.Clear();
                uiCtrl.RecreateGridCells();
            }
        }

        public bool ColumnsAutoSize
        {
            get { return (bool)GetValue(ColumnsAutoSizeProperty); }
            set { SetValue(ColumnsAutoSizeProperty, value); }
        }


        public static readonly DependencyProperty NumColumnsProperty = DependencyProperty.Register("NumColumns", typeof(int), typeof(DynamicGrid), new UIPropertyMetadata(1, GridCellsChanged));
        public static readonly DependencyProperty NumRowsProperty = DependencyProperty.Register("NumRows", typeof(int), typeof(DynamicGrid), new UIPropertyMetadata(1, GridCellsChanged));

        static void GridCellsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiCtrl = d as DynamicGrid;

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

        private void RecreateGridCells()
        {
            if (!_isInitalized) { return; }

            while (RowDefinitions.Count < NumRows)
            {
                // Example: with one declared row and NumRows 3, the grid gets the declared row at
                // index 0 plus two 1* rows.
                if (_originalRowDefinitions.Count() > RowDefinitions.Count)
                {
                    RowDefinitions.Add(_originalRowDefinitions[RowDefinitions.Count]);
                }
                else
                {
                    RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                }
            }

            // Surplus rows are removed from the end, so the first NumRows definitions, declared
            // ones included, are kept.
            while (RowDefinitions.Count > NumRows)
            {
                RowDefinitions.RemoveAt(RowDefinitions.Count - 1);
            }            

            while (ColumnDefinitions.Count < NumColumns)
            {
                if (_originalColumnDefinitions.Count() > ColumnDefinitions.Count)
                {
                    ColumnDefinitions.Add(_originalColumnDefinitions[ColumnDefinitions.Count]);
                }
                else
                {
                    ColumnDefinition colDef;
                    if (!ColumnsAutoSize)
                    {
                        colDef = new ColumnDefinition();
                        colDef.Width = new GridLength(1, GridUnitType.Star);
                    }
                    else
                    {
                        colDef = new ColumnDefinition();
                        colDef.Width = new GridLength(1, GridUnitType.Auto);
                    }

                    ColumnDefinitions.Add(colDef);
                }
            }

            while (ColumnDefinitions.Count > NumColumns)
            {
                ColumnDefinitions.RemoveAt(ColumnDefinitions.Count - 1);
            }

            UpdateLayout();
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            // Taken after base.OnInitialized so the snapshot holds the definitions set in markup;
            // the rebuild that follows then applies the current counts.
            _originalColumnDefinitions = ColumnDefinitions.ToArray();
            _originalRowDefinitions = RowDefinitions.ToArray();

            _isInitalized = true;
            RecreateGridCells();
        }
    }
}
