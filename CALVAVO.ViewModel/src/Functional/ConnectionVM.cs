namespace CALVAVO.ViewModel.Functional
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using CALVAVO.Common.Geometry;
    using CALVAVO.Model.Functional;
    using CALVAVO.Model.Property;
    using CALVAVO.ViewModel.Command;
    using CALVAVO.ViewModel.Functional.Routing;
    using CALVAVO.ViewModel.Messages;

    #endregion

    /// <summary>
    /// A connection shown on the functional page of the element it ends at. The line is drawn
    /// from what the page's layout holds for it: the layout map (with its key), the two nodes, the
    /// route areas it passes (RouteInfos) and the key of the page's channel assignment; all of
    /// them change together when the page is laid out again. Clicking the line selects the
    /// connection (SelectItemMessage).
    /// </summary>
    public class ConnectionVM : ViewModelBase
    {
        #region Fields

        private StandardCommand _selectCommand;
        private bool? _liveOn;

        #endregion Fields

        #region Constructors

        public ConnectionVM(FunctionalPageVM parent, Connection connection)
        {
            Parent = parent;
            Connection = connection;
            MessengerInstance = parent.Messenger;
            MessengerInstance.Register<DeviceStateChangedMessage>(this, m =>
            {
                if (!m.IsLive)
                {
                    LiveOn = null;
                }
                else if (m.Connections != null && m.Connections.Contains(connection))
                {
                    LiveOn = m.State == Model.Services.OperatingStateType.ON;
                }
            });
        }

        #endregion Constructors

        #region Properties

        public FunctionalPageVM Parent { get; private set; }

        public Connection Connection { get; private set; }

        public OutputNode OutputNode
        {
            get { return Connection.Output; }
        }

        public InputNode InputNode
        {
            get { return Connection.Input; }
        }

        public LayoutMap LayoutMap { get; private set; }

        /// <summary>The number of the page's layout the line was routed in.</summary>
        public int LayoutKey { get; private set; }

        /// <summary>The route areas the line passes through, in order.</summary>
        public IEnumerable<RouteAreaEntryExit> RouteInfos { get; private set; }

        /// <summary>Changes whenever the page gives the route areas' channels out again.</summary>
        public Guid ChannelAssignmentKey { get; private set; }

        /// <summary>In live mode, whether the line carries an on signal; null out of live mode.</summary>
        public bool? LiveOn
        {
            get { return _liveOn; }
            private set { Set(() => LiveOn, ref _liveOn, value); }
        }

        /// <summary>The corners of the line, from the output node to the input point.</summary>
        public LineList Path { get; private set; }

        public ICommand SelectCommand
        {
            get
            {
                if (_selectCommand == null)
                {
                    _selectCommand = new StandardCommand(() => MessengerInstance.Send(new SelectItemMessage(Connection)));
                }
                return _selectCommand;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>Takes the route of the page's new layout; the bound line reads it all at once.</summary>
        internal void Update(LayoutMap layoutMap, int layoutKey, IList<RouteAreaEntryExit> routeInfos, Guid channelAssignmentKey)
        {
            LayoutMap = layoutMap;
            LayoutKey = layoutKey;
            RouteInfos = routeInfos;
            ChannelAssignmentKey = channelAssignmentKey;

            Rect start = layoutMap.GetOutputNodeLayout(OutputNode), end = layoutMap.GetInputPointLayout(InputNode, OutputNode);
            var path = new LineList { new Point(start.Left + start.Width, start.Top + start.Height / 2) };
            foreach (RouteAreaEntryExit routeInfo in routeInfos)
            {
                path.AddRange(Parent.RouteAreas[routeInfo.Entry.AreaTo].CalcPointsThrough(layoutMap, routeInfo, path.Last(), OutputNode));
            }
            path.Add(new Point(end.Left, end.Top + end.Height / 2));
            Path = path;

            RaisePropertyChanged(string.Empty);
        }

        #endregion Methods
    }
}
