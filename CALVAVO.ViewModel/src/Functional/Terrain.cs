namespace CALVAVO.ViewModel.Functional
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using CALVAVO.Common.Collections;
    using CALVAVO.Common.Geometry;

    #endregion

    /// <summary>
    /// A drawing area cut into square cells, each telling what lies on it: the edge of an object
    /// (a rectangle), connection lines running across it and how near it is to an object. The
    /// values are worked out again whenever the objects or the lines change (Changed).
    /// </summary>
    public class Terrain
    {
        #region Fields

        private readonly IBulkObservableCollection<Rect> _objects;
        private readonly IBulkObservableCollection<LineList> _lines;
        private readonly Func<double, int> _horizontalLineWeight;
        private readonly Func<double, int> _verticalLineWeight;
        private readonly Func<double, int> _proximityWeight;
        private readonly int _proximityRange;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The area is width by height, in cells of cellSize. A cell's line values are the weights
        /// of the number of horizontal and upright line pieces across it; a cell outside the
        /// objects but at most proximityRange cells from one has the proximity weight of its
        /// nearness (proximityRange for a cell beside an object, down to 1), others 0.
        /// </summary>
        public Terrain(IBulkObservableCollection<Rect> objects, IBulkObservableCollection<LineList> lines, int width, int height, int cellSize,
                       Func<double, int> horizontalLineWeight, Func<double, int> verticalLineWeight, Func<double, int> proximityWeight, int proximityRange)
        {
            _objects = objects;
            _lines = lines;
            Columns = (width + cellSize - 1) / cellSize;
            Rows = (height + cellSize - 1) / cellSize;
            CellSize = cellSize;
            _horizontalLineWeight = horizontalLineWeight;
            _verticalLineWeight = verticalLineWeight;
            _proximityWeight = proximityWeight;
            _proximityRange = proximityRange;

            _objects.CollectionChanged += Source_CollectionChanged;
            _lines.CollectionChanged += Source_CollectionChanged;
            Calculate();
        }

        #endregion Constructors

        #region Events

        /// <summary>Raised when the cells were worked out again.</summary>
        public event EventHandler Changed;

        #endregion Events

        #region Properties

        public int Columns { get; private set; }

        public int Rows { get; private set; }

        public int CellSize { get; private set; }

        /// <summary>The cells, row by row from the top left.</summary>
        public IList<TerrainCell> Cells { get; private set; }

        #endregion Properties

        #region Methods

        private void Calculate()
        {
            var inside = new bool[Columns, Rows];
            var edge = new int[Columns, Rows];
            var horizontal = new int[Columns, Rows];
            var vertical = new int[Columns, Rows];

            var objectCells = _objects.Select(r => new
            {
                Left = Cell(r.Left, Columns), Top = Cell(r.Top, Rows),
                Right = Cell(r.Left + r.Width, Columns), Bottom = Cell(r.Top + r.Height, Rows)
            }).ToArray();
            foreach (var o in objectCells)
            {
                for (int column = o.Left; column <= o.Right; column++)
                {
                    for (int row = o.Top; row <= o.Bottom; row++)
                    {
                        inside[column, row] = true;
                        if (column == o.Left || column == o.Right || row == o.Top || row == o.Bottom)
                        {
                            edge[column, row] = 1;
                        }
                    }
                }
            }

            // Only straight pieces count; a slanted one crosses neither way.
            foreach (LineList line in _lines)
            {
                for (int index = 1; index < line.Count; index++)
                {
                    Point from = line[index - 1], to = line[index];
                    if (from.Y == to.Y)
                    {
                        int row = Cell(from.Y, Rows);
                        for (int column = Cell(Math.Min(from.X, to.X), Columns); column <= Cell(Math.Max(from.X, to.X), Columns); column++)
                        {
                            horizontal[column, row]++;
                        }
                    }
                    else if (from.X == to.X)
                    {
                        int column = Cell(from.X, Columns);
                        for (int row = Cell(Math.Min(from.Y, to.Y), Rows); row <= Cell(Math.Max(from.Y, to.Y), Rows); row++)
                        {
                            vertical[column, row]++;
                        }
                    }
                }
            }

            var cells = new List<TerrainCell>(Columns * Rows);
            for (int row = 0; row < Rows; row++)
            {
                for (int column = 0; column < Columns; column++)
                {
                    int proximity = 0;
                    if (!inside[column, row] && objectCells.Length > 0)
                    {
                        int distance = objectCells.Min(o => Math.Max(
                            Math.Max(o.Left - column, column - o.Right),
                            Math.Max(o.Top - row, row - o.Bottom)));
                        if (distance <= _proximityRange)
                        {
                            proximity = _proximityWeight(_proximityRange - distance + 1);
                        }
                    }
                    cells.Add(new TerrainCell(column, row, edge[column, row],
                        _horizontalLineWeight(horizontal[column, row]), _verticalLineWeight(vertical[column, row]), proximity));
                }
            }
            Cells = cells;
        }

        /// <summary>The cell a page coordinate falls in, kept within the area.</summary>
        private int Cell(double coordinate, int count)
        {
            return Math.Max(0, Math.Min(count - 1, (int)Math.Floor(coordinate / CellSize)));
        }

        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Calculate();
            var handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion Methods
    }

    /// <summary>One cell of a terrain and what lies on it.</summary>
    public class TerrainCell
    {
        public TerrainCell(int column, int row, int edge, int lineHorizontal, int lineVertical, int proximity)
        {
            Column = column;
            Row = row;
            Edge = edge;
            LineHorizontal = lineHorizontal;
            LineVertical = lineVertical;
            Proximity = proximity;
        }

        public int Column { get; private set; }

        public int Row { get; private set; }

        /// <summary>1 where an object's edge runs through the cell, else 0.</summary>
        public int Edge { get; private set; }

        public int LineHorizontal { get; private set; }

        public int LineVertical { get; private set; }

        public int Proximity { get; private set; }
    }
}
