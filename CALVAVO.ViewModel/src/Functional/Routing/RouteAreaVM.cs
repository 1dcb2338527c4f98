namespace CALVAVO.ViewModel.Functional.Routing
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.Common.Geometry;
    using CALVAVO.Model.Property;

    #endregion

    /// <summary>
    /// One of the upright strips between the columns of a functional page, where connection
    /// lines run up and down. Each signal (output node) running through the area has a channel of
    /// its own, so lines of different signals stand side by side and lines of one signal share.
    /// </summary>
    public class RouteAreaVM
    {
        #region Fields

        private readonly List<OutputNode> _channels = new List<OutputNode>();

        #endregion Fields

        #region Constructors

        /// <summary>Area number index lies left of column index (the last one right of the last column).</summary>
        public RouteAreaVM(int index)
        {
            Index = index;
        }

        #endregion Constructors

        #region Properties

        public int Index { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>Gives each signal running through the area a channel, in order, from the left.</summary>
        public void AssignChannels(IEnumerable<OutputNode> signals)
        {
            _channels.Clear();
            _channels.AddRange(signals.Distinct());
        }

        /// <summary>
        /// The corners of the line of startNode's signal through this area: coming in at
        /// lastPoint's height, along to its channel, then up or down to the exit's height. A
        /// signal given no channel runs on the area's left edge.
        /// </summary>
        public IEnumerable<Point> CalcPointsThrough(LayoutMap layoutMap, RouteAreaEntryExit routeInfo, Point lastPoint, OutputNode startNode)
        {
            double x = layoutMap.GetRouteAreaLeft(Index) + LayoutMap.RouteAreaWidth * (_channels.IndexOf(startNode) + 1) / (_channels.Count + 1);
            return new[] { new Point(x, lastPoint.Y), new Point(x, routeInfo.Exit.Y) };
        }

        #endregion Methods
    }
}
