/*
 * Turns a connection between an output node and an input node into the polyline points that draw
 * it, and caches each computed route by key. Convert checks the bound values and builds a key from
 * the two nodes, the layout key and the channel assignment key. It then either reuses a cached
 * point list or calls Compute. Compute starts at the output point, walks through each route area
 * in order and ends at the input point. One static lock serializes Convert and ClearCache because
 * the cache is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using log4net;
using CALVAVO.Common;
using CALVAVO.Common.Geometry;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Property;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Functional;
using CALVAVO.ViewModel.Functional.Routing;

namespace CALVAVO.Converters
{
	public class Layout2Points : IMultiValueConverter
	{
		#region Log

		private static readonly ILog _log = LogManager.GetLogger( typeof( Layout2Points ) );

		#endregion

		#region Additional information
		private static readonly object _lock = new object();
		#endregion

		#region Cache

		/// <summary>
		/// The Tuple base gives component-wise equality and hashing, so two keys match when their
		/// nodes, layout key and channel assignment key are equal.
		/// </summary>
		private class CacheKey
			: Tuple < OutputNode, InputNode, int, Guid >
		{
			public CacheKey( OutputNode outputNode, InputNode inputNode, int layoutKey, Guid channelAssignmentKey )
				: base( outputNode, inputNode, layoutKey, channelAssignmentKey )
			{
			}
		}

		/// <summary>
		/// Drops every cached route. Route infos and the connection view model are not part of the
		/// key, so changes to them are only picked up after this call or when the layout key or
		/// channel assignment key changes.
		/// </summary>
		public static void ClearCache()
		{
			lock (_lock)
			{
				_resultCache.Clear();
			}
		}

		/// <summary>
		/// Shared by all converter instances and read or written only while holding _lock.
		/// </summary>
		private static Cache < CacheKey, IEnumerable < Point > > _resultCache = new Cache < CacheKey, IEnumerable < Point > >( 500 );

		#endregion

		#region Conversion Members

		/// <summary>
		/// Converts bound routePlot
		/// </summary>
		/// <param name="values">index 0 layout map, index 1 OutputNode, index 2 InputNode, index 3 layout key, index 4 route area entry exit with all areas in the way, index 5 connection viewmodel, index 7 channel assignment key </param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
		{
			lock (_lock)
			{
				PointCollection retVal = new PointCollection();

				try {
					// Check and store input values
					LayoutMap layoutMap = values[ 0 ] as LayoutMap;
					OutputNode startNode = values[ 1 ] as OutputNode;
					InputNode endNode = values[ 2 ] as InputNode;
					// -1 and Guid.Empty mark a missing or wrongly typed layout key or channel key;
					// either one makes the method return null below.
					int layoutKey = (values[ 3 ] is int ? (int) values[ 3 ] : -1);
					List < RouteAreaEntryExit > routeInfos = null;
					if (values[ 4 ] is IEnumerable < RouteAreaEntryExit >) {
						routeInfos = ((IEnumerable < RouteAreaEntryExit >) values[ 4 ]).ToList();
					}
					ConnectionVM connectionVM = values[ 5 ] as ConnectionVM;
					Guid channelAssignmentKey = (values[ 7 ] is Guid ? (Guid) values[ 7 ] : Guid.Empty);
					// bail on partial or bad data
					if (layoutMap == null ||
					    startNode == null ||
					    endNode == null ||
					    layoutKey == -1 ||
					    values[ 4 ] == null ||
					    routeInfos == null ||
					    connectionVM == null ||
					    channelAssignmentKey == Guid.Empty )
					{
						// Any missing or wrongly typed input yields null rather than a point
						// collection.
						return null;
					}

					// get the connection key
					CacheKey key = new CacheKey( startNode, endNode, layoutKey, channelAssignmentKey );

					Point[] result;
					if (_resultCache.ContainsKey( key )) {
						// ToArray copies the cached sequence into a new array before its points
						// are read.
						result = _resultCache[ key ].ToArray();
					}
					else {
						_log.InfoFormat(
						                "COMPUTE P{2} from:{0} to:{1} layout:{3} {4}", 
						                startNode.Owner.Parent.FullName, 
						                endNode.Owner.Parent.FullName, 
						                connectionVM.Parent.PageNumber,
						                layoutKey,channelAssignmentKey  );

						result = Compute( layoutMap, startNode, endNode, routeInfos, connectionVM );
						_resultCache.Add( key, result );
					}

					foreach (Point point in result) {
						retVal.Add( new System.Windows.Point( point.X, point.Y ) );
					}
				}
				catch (Exception ex) {
					// Any failure, including one inside Compute, is logged as its message at info
					// level and its stack trace at debug level.
					if (_log.IsInfoEnabled) {
						_log.InfoFormat( "Exception: {0}", ex.Message );
					}
					if (_log.IsDebugEnabled) {
						_log.Debug( ex.StackTrace );
					}
					// Clearing first discards any points already added before the failure.
					retVal.Clear();
					// not valid so empty pointcollection will cause warning and empty path
					retVal.Add( new System.Windows.Point( 0, 0 ) );
					retVal.Add( new System.Windows.Point( 0, 0 ) );
				}

				if (_log.IsDebugEnabled) {
					_log.DebugFormat( "Returning {0} points", retVal.Count );
				}
				return retVal;
			}
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Creates Layout2Points
		/// </summary>
		/// <param name="layoutMap"></param>
		/// <param name="startNode"></param>
		/// <param name="endNode"></param>
		/// <param name="routeInfos"></param>
		/// <param name="connectionVM"></param>
		/// <returns></returns>
		public static Point[] Compute( LayoutMap layoutMap, OutputNode startNode, InputNode endNode, List < RouteAreaEntryExit > routeInfos, ConnectionVM connectionVM )
		{
			List < Point > points = new List < Point >();

			Rect sourceConnectionPointLayout = layoutMap.GetOutputNodeLayout( startNode );
			Rect destinationConnectionPointLayout = layoutMap.GetInputPointLayout( endNode, startNode );

			// The start is the middle of the output node's right edge and the end is the middle of
			// the input's left edge; for a rectangle at Left 10, Top 0, Width 20, Height 10, the
			// start is (30, 5).
			Point startPoint = new Point( sourceConnectionPointLayout.Left + sourceConnectionPointLayout.Width, sourceConnectionPointLayout.Top + sourceConnectionPointLayout.Height / 2 );
			Point endPoint = new Point( destinationConnectionPointLayout.Left, destinationConnectionPointLayout.Top + destinationConnectionPointLayout.Height / 2 );

			points.Add( startPoint );
			// Each route entry adds the points through one area, looked up on the page by its
			// entry's AreaTo. Each area continues from the last point added, so the order of
			// routeInfos is the order along the path. With no entries, the path is just the start
			// and end points.
			for (int i = 0; i < routeInfos.Count; i++) {
				RouteAreaEntryExit routeInfo = routeInfos[ i ];

				RouteAreaVM area = connectionVM.Parent.RouteAreas[ routeInfo.Entry.AreaTo ];

				Point lastPoint = points[ points.Count - 1 ];

				foreach (Point point in area.CalcPointsThrough( layoutMap, routeInfo, lastPoint, startNode )) {
					points.Add( point );
				}
			}

			points.Add( endPoint );
			return points.ToArray();
		}

		#endregion
	}
}
