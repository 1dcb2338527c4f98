namespace CALVAVO.ViewModel.Functional.Routing
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Common.Geometry;
    using CALVAVO.Model;
    using CALVAVO.Model.Property;

    #endregion

    /// <summary>
    /// Where everything on one functional page stands, in page units. The page is a grid of
    /// Constants.FUNCTIONAL_DIAGRAM_COLUMNS columns with a route area left of each column and one
    /// right of the last; an item takes its rows of a column, less a margin above and below, so
    /// the row borders stay free for lines. Input points sit on an item's left edge, one per
    /// signal connected and one more while the node takes further signals; output nodes sit on
    /// its right edge.
    /// </summary>
    public class LayoutMap
    {
        #region Constants

        public const double ColumnWidth = 120;
        public const double RouteAreaWidth = 80;
        public const double RowHeight = 40;
        public const double RowMargin = 6;
        public const double PointSize = 8;

        #endregion Constants

        #region Fields

        private readonly Dictionary<object, Rect> _items = new Dictionary<object, Rect>();
        private readonly Dictionary<OutputNode, Rect> _outputNodes = new Dictionary<OutputNode, Rect>();
        private readonly Dictionary<OutputNode, int> _outputColumns = new Dictionary<OutputNode, int>();
        private readonly Dictionary<InputNode, List<KeyValuePair<OutputNode, Rect>>> _inputPoints = new Dictionary<InputNode, List<KeyValuePair<OutputNode, Rect>>>();
        private readonly Dictionary<InputNode, int> _inputColumns = new Dictionary<InputNode, int>();
        private readonly Dictionary<InputNode, int> _inputRows = new Dictionary<InputNode, int>();
        private int _rows = Constants.FUNCTIONAL_DIAGRAM_ROWS;

        #endregion Fields

        #region Properties

        /// <summary>The number of route areas: one left of each column and one right of the last.</summary>
        public static int RouteAreaCount
        {
            get { return Constants.FUNCTIONAL_DIAGRAM_COLUMNS + 1; }
        }

        public double Width
        {
            get { return GetRouteAreaLeft(Constants.FUNCTIONAL_DIAGRAM_COLUMNS) + RouteAreaWidth; }
        }

        /// <summary>The page's rows, and more where an item was placed below them.</summary>
        public double Height
        {
            get { return _rows * RowHeight; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Places an item (an element, or a reference to one) at a cell, taking rowHeight rows,
        /// with its input nodes on the left and its output nodes on the right.
        /// </summary>
        public void Add(object item, int row, int column, int rowHeight, IEnumerable<InputNode> inputNodes, IEnumerable<OutputNode> outputNodes)
        {
            var layout = new Rect(GetColumnLeft(column), row * RowHeight + RowMargin, ColumnWidth, rowHeight * RowHeight - 2 * RowMargin);
            _items[item] = layout;
            _rows = Math.Max(_rows, row + rowHeight);

            var points = new List<KeyValuePair<InputNode, OutputNode>>();
            foreach (InputNode node in inputNodes)
            {
                points.AddRange(node.Sources.Select(s => new KeyValuePair<InputNode, OutputNode>(node, s.Node)));
                if (node.ConnectedSourcesCount < node.MaximumConnections)
                {
                    points.Add(new KeyValuePair<InputNode, OutputNode>(node, null));
                }
                _inputPoints[node] = new List<KeyValuePair<OutputNode, Rect>>();
                _inputColumns[node] = column;
                _inputRows[node] = row;
            }
            for (int index = 0; index < points.Count; index++)
            {
                _inputPoints[points[index].Key].Add(new KeyValuePair<OutputNode, Rect>(points[index].Value, PointOnEdge(layout, layout.Left, index, points.Count)));
            }

            OutputNode[] outputs = outputNodes.ToArray();
            for (int index = 0; index < outputs.Length; index++)
            {
                _outputNodes[outputs[index]] = PointOnEdge(layout, layout.Left + layout.Width, index, outputs.Length);
                _outputColumns[outputs[index]] = column;
            }
        }

        /// <summary>Where the item stands.</summary>
        public Rect GetItemLayout(object item)
        {
            return _items[item];
        }

        /// <summary>Where the output node is shown on this page.</summary>
        public Rect GetOutputNodeLayout(OutputNode node)
        {
            return _outputNodes[node];
        }

        /// <summary>
        /// Where the input point of the node that the signal of source comes into stands; with a
        /// source not connected to the node (null among them), the node's free point.
        /// </summary>
        public Rect GetInputPointLayout(InputNode node, OutputNode source)
        {
            List<KeyValuePair<OutputNode, Rect>> points = _inputPoints[node];
            return points.Where(p => p.Key == source).Concat(points.Where(p => p.Key == null)).First().Value;
        }

        /// <summary>The signals coming into the node's points, in order; null for its free point.</summary>
        public IEnumerable<OutputNode> GetInputPointSources(InputNode node)
        {
            return _inputPoints[node].Select(p => p.Key);
        }

        /// <summary>
        /// The route areas a line from the output node to the input node passes through. To the
        /// next column it runs through the one area between; otherwise it runs through the area
        /// right of its start to the row border above the element it ends at, along that border to
        /// the area left of that element, and in.
        /// </summary>
        public IList<RouteAreaEntryExit> GetRouteInfos(OutputNode start, InputNode end)
        {
            Rect startLayout = GetOutputNodeLayout(start), endLayout = GetInputPointLayout(end, start);
            double startY = startLayout.Top + startLayout.Height / 2, endY = endLayout.Top + endLayout.Height / 2;
            int startColumn = _outputColumns[start], endColumn = _inputColumns[end];

            if (endColumn == startColumn + 1)
            {
                return new[] { new RouteAreaEntryExit(new RouteAreaCrossing(endColumn, startY), new RouteAreaCrossing(-1, endY)) };
            }
            double border = _inputRows[end] * RowHeight;
            return new[]
            {
                new RouteAreaEntryExit(new RouteAreaCrossing(startColumn + 1, startY), new RouteAreaCrossing(endColumn, border)),
                new RouteAreaEntryExit(new RouteAreaCrossing(endColumn, border), new RouteAreaCrossing(-1, endY))
            };
        }

        /// <summary>The left edge of a route area.</summary>
        public double GetRouteAreaLeft(int area)
        {
            return area * (RouteAreaWidth + ColumnWidth);
        }

        /// <summary>The cell whose item place is nearest to an item's top left corner at point.</summary>
        public void GetNearestCell(Point point, out int row, out int column)
        {
            row = (int)Math.Round((point.Y - RowMargin) / RowHeight);
            column = (int)Math.Round((point.X - GetColumnLeft(0)) / (RouteAreaWidth + ColumnWidth));
        }

        private double GetColumnLeft(int column)
        {
            return GetRouteAreaLeft(column) + RouteAreaWidth;
        }

        /// <summary>The point number index of count, spread evenly down the item's edge at x.</summary>
        private static Rect PointOnEdge(Rect layout, double x, int index, int count)
        {
            double y = layout.Top + layout.Height * (index + 1) / (count + 1);
            return new Rect(x - PointSize / 2, y - PointSize / 2, PointSize, PointSize);
        }

        #endregion Methods
    }
}
