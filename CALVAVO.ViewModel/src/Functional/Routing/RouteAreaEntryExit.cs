namespace CALVAVO.ViewModel.Functional.Routing
{
    /// <summary>
    /// Where a connection's line goes into a route area and where it leaves it.
    /// </summary>
    public class RouteAreaEntryExit
    {
        public RouteAreaEntryExit(RouteAreaCrossing entry, RouteAreaCrossing exit)
        {
            Entry = entry;
            Exit = exit;
        }

        /// <summary>The crossing into the area; its AreaTo is the area passed through.</summary>
        public RouteAreaCrossing Entry { get; private set; }

        /// <summary>The crossing out of the area, at the height the line leaves it.</summary>
        public RouteAreaCrossing Exit { get; private set; }
    }

    /// <summary>
    /// A line crossing into a route area (or, with AreaTo -1, onto the element it ends at), at a
    /// height on the page.
    /// </summary>
    public class RouteAreaCrossing
    {
        public RouteAreaCrossing(int areaTo, double y)
        {
            AreaTo = areaTo;
            Y = y;
        }

        /// <summary>The number of the route area the line goes into; -1 for the element it ends at.</summary>
        public int AreaTo { get; private set; }

        /// <summary>The height on the page where the line crosses.</summary>
        public double Y { get; private set; }
    }
}
