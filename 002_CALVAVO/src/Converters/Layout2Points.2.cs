using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;
using System.Linq;
using log4net;
using CALVAVO.Common;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Functional;
using CALVAVO.ViewModel.Functional.Routing;

using CALVAVO.Model.Property;



namespace CALVAVO.Converters
{



    /// <summary>
    /// converts the layoutmap and wires OutputNode, InputNode, LayoutNumber, ChannelAssignmentGUID into points
    /// </summary>
    public class Layout2Points : IMultiValueConverter
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Layout2Points));
        private static Object _lock = new object();
        /// <summary>
        /// Shared across all instances; holds at most 500 routes, keyed by nodes, layout and
        /// channel assignment.
        /// </summary>
        private static Cache<CacheKey, IEnumerable<Common.Geometry.Point>> _resultCache = new Cache<CacheKey, IEnumerable<Common.Geometry.Point>>(500);
        

        /// <summary>
        /// Route key; the layout map and route infos are not part of it, so ClearCache must be
        /// called when they change under the same layout number.
        /// </summary>
        private class CacheKey :
            Tuple<OutputNode, InputNode, int, Guid>
        {
            public CacheKey(OutputNode outputNode, InputNode inputNode, int layoutKey, Guid channelAssignmentKey)
                : base(outputNode, inputNode, layoutKey, channelAssignmentKey)
            {

            }
        }

        public static void ClearCache()
        {
            lock (_lock)
            {
                _resultCache.Clear();
            }
        }

        public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // One lock guards the static cache for both lookup and ClearCache.
            lock (_lock)
            {
                var points = new PointCollection();

                List<RouteAreaEntryExit> routeInfos = null;

                try
                {
                    var layoutMap = values[0] as LayoutMap;
                    var startNode = values[1] as OutputNode;
                    var endNode = values[2] as InputNode;
                    // Expected order: layout map, output node, input node, layout number, route
                    // infos, connection, unused, channel assignment GUID.
                    var layoutKey = values[3] is Int32 ? (int)values[3] : -1;
                    if (values[4] is IEnumerable<RouteAreaEntryExit>)
                    {
                        routeInfos = ((IEnumerable<RouteAreaEntryExit>)values[4]).ToList();
                    }
                    var connectionVM = values[5] as ConnectionVM;
 

                    var channelAssignmentKey = values[7] is Guid ? (Guid)values[7] : Guid.Empty;

                    // Any missing input, a layout number of -1 or an empty GUID gives null, and
                    // nothing is cached.
                    if (layoutMap == null ||
                        startNode == null ||
                        endNode == null ||
                        layoutKey == -1 ||
                        values[4] == null ||
                        routeInfos == null ||
                        connectionVM == null ||
                        channelAssignmentKey == Guid.Empty)
                    {
                        return null;
                    }
                    
                    var key = new CacheKey(startNode, endNode, layoutKey, channelAssignmentKey);
                    
                    Common.Geometry.Point[] positions;
                    if (_resultCache.ContainsKey(key))
                    {
                        // Copied to an array so the caller never walks the cached sequence itself.
                        positions = _resultCache[key].ToArray();
                    }
                    else
                    {
                        _log.InfoFormat("COMPUTE P{2} from:{0} to:{1} layout:{3} {4}", startNode.Owner.Parent.FullName, endNode.Owner.Parent.FullName, connectionVM.Parent.PageNumber, layoutKey, channelAssignmentKey);
                        // Only a successful compute is cached; an exception skips the Add.
                        positions = Compute(layoutMap, startNode, endNode, routeInfos, connectionVM);
                        _resultCache.Add(key, positions);
                    }

                    foreach (var point in positions)
                    {
                        points.Add(new Point(point.X, point.Y));
                    }
                  
                }
                catch (Exception ex)
                {
                    if (_log.IsInfoEnabled)
                    {
                        _log.InfoFormat("Exception: {0}", ex.Message);
                    }
                    if (_log.IsDebugEnabled)
                    {
                        _log.Debug(ex.StackTrace);
                    }
                    // A failure yields two origin points, so the line still has a valid shape and
                    // draws nothing visible.
                    points.Clear();
                    points.Add(new Point());
                    points.Add(new Point());

                }


                if (_log.IsDebugEnabled)
                {
                    _log.DebugFormat("Returning {0} points", points.Count);
                }

                return points;
            }

        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds the wire from the right-middle of the output node to the left-middle of the input
        /// node, e.g. a node at Left 10, Width 20, Top 0, Height 8 starts at (30, 4).
        /// </summary>
        public static Common.Geometry.Point[] Compute(ViewModel.Functional.Routing.LayoutMap layoutMap, OutputNode startNode, InputNode endNode, List<RouteAreaEntryExit> routeInfos, ConnectionVM connectionVM)
        {
            List<Common.Geometry.Point> positions = new List<Common.Geometry.Point>();

            var startLayout = layoutMap.GetOutputNodeLayout(startNode);
            var endLayout = layoutMap.GetInputPointLayout(endNode, startNode);

            var startPosition = new Common.Geometry.Point(startLayout.Left + startLayout.Width, startLayout.Top + startLayout.Height / 2);
            var endPosition = new Common.Geometry.Point(endLayout.Left, endLayout.Top + endLayout.Height / 2);
            positions.Add(startPosition);


            // Each route area continues from the last point already added, so the route infos must
            // be in travel order.
            for (var i = 0; i < routeInfos.Count; i++)
            {
                var routeInfo = routeInfos[i];
                RouteAreaVM routeAreaVM = connectionVM.Parent.RouteAreas[routeInfo.Entry.AreaTo];
                var lastPosition = positions[positions.Count - 1];
                var routePositions = routeAreaVM.CalcPointsThrough(layoutMap, routeInfo, lastPosition, startNode);
                foreach (var point in routePositions)
                {
                    positions.Add(point);
                }

            }

            positions.Add(endPosition);

            return positions.ToArray();
        }
    }
}
