namespace CALVAVO.ViewModel.Functional
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using GalaSoft.MvvmLight.Messaging;
    using CALVAVO.Common.Collections;
    using CALVAVO.Common.Geometry;
    using CALVAVO.Language;
    using CALVAVO.Model;
    using CALVAVO.Model.Functional;
    using CALVAVO.Model.Property;
    using CALVAVO.ViewModel.Dialogs;
    using CALVAVO.ViewModel.Functional.Routing;
    using CALVAVO.ViewModel.Messages;
    using CALVAVO.ViewModel.Text;

    #endregion

    /// <summary>
    /// One functional page: the inputs, safety outputs and blocks placed on it
    /// (FunctionalLocationsVisible), the connections ending at them, and the layout they are
    /// drawn in. An element of another page whose signal comes to this page is shown by a
    /// LinkedItemVM in the first column. The page is laid out again whenever the project's
    /// elements, pages or connections change.
    /// </summary>
    public class FunctionalPageVM : ViewModelBase
    {
        #region Fields

        private readonly Project _project;
        private readonly ObservableCollection<FunctionalElementVM> _functionalLocationsVisible = new ObservableCollection<FunctionalElementVM>();
        private readonly ObservableCollection<ConnectionVM> _connections = new ObservableCollection<ConnectionVM>();
        private readonly RouteAreaVM[] _routeAreas = Enumerable.Range(0, LayoutMap.RouteAreaCount).Select(i => new RouteAreaVM(i)).ToArray();
        private readonly BulkObservableCollection<Rect> _terrainObjects = new BulkObservableCollection<Rect>();
        private readonly BulkObservableCollection<LineList> _terrainLines = new BulkObservableCollection<LineList>();
        private readonly List<Model.Element.Base> _watchedElements = new List<Model.Element.Base>();
        private LayoutMap _layoutMap;
        private int _layoutKey;

        #endregion Fields

        #region Constructors

        /// <summary>The page's view models share the messenger given (null: the default one).</summary>
        public FunctionalPageVM(Project project, Page page, IMessenger messenger = null)
        {
            if (messenger != null)
            {
                MessengerInstance = messenger;
            }
            _project = project;
            Page = page;

            var layout = new LayoutMap();
            Terrain = new TerrainVM(new Terrain(_terrainObjects, _terrainLines, (int)layout.Width, (int)layout.Height, 20, n => (int)n, n => (int)n, d => (int)d * 8, 2));

            foreach (INotifyCollectionChanged collection in WatchedCollections)
            {
                collection.CollectionChanged += Project_CollectionChanged;
            }
            Refresh();
        }

        #endregion Constructors

        #region Properties

        public Page Page { get; private set; }

        public int PageNumber
        {
            get { return Page.Number; }
        }

        /// <summary>"Page n", n counting the project's pages in order.</summary>
        public TextVM Title
        {
            get { return TextVM.FromFunctionalPage(Page); }
        }

        /// <summary>The items shown on the page: InputVM, SafetyOutputVM, FunctionBlockVM and LinkedItemVM.</summary>
        public ObservableCollection<FunctionalElementVM> FunctionalLocationsVisible
        {
            get { return _functionalLocationsVisible; }
        }

        public ObservableCollection<ConnectionVM> Connections
        {
            get { return _connections; }
        }

        /// <summary>The route areas of the page, by number (see LayoutMap).</summary>
        public IList<RouteAreaVM> RouteAreas
        {
            get { return _routeAreas; }
        }

        public LayoutMap LayoutMap
        {
            get { return _layoutMap; }
        }

        /// <summary>The grid under the page: the items' outlines and the connection lines.</summary>
        public TerrainVM Terrain { get; private set; }

        public double Width
        {
            get { return _layoutMap.Width; }
        }

        public double Height
        {
            get { return _layoutMap.Height; }
        }

        internal IMessenger Messenger
        {
            get { return MessengerInstance; }
        }

        private IEnumerable<INotifyCollectionChanged> WatchedCollections
        {
            get
            {
                return new INotifyCollectionChanged[]
                {
                    _project.Inputs, _project.VirtualNonSafetyInputs, _project.SafetyOutputs, _project.FunctionBlocks,
                    _project.FunctionalPages, _project.FunctionalConnections
                };
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Lays the page out again from the project: which items stand on it and where, the
        /// connections ending at them and the route of each.
        /// </summary>
        public void Refresh()
        {
            WatchElements();

            // The elements placed on this page, then those of other places whose signals come here.
            Model.Element.Base[] elements = _project.Elements.Where(e => IsShown(e) && IsOnThisPage(e)).ToArray();
            Connection[] connections = _project.FunctionalConnections
                .Where(c => elements.Contains(c.Input.Owner.Parent) && IsVisible(c.Input) && IsVisible(c.Output)).ToArray();
            Model.Element.Base[] linked = connections.Select(c => c.Output.Owner.Parent).Where(e => !elements.Contains(e)).Distinct().ToArray();

            var items = new Dictionary<Model.Element.Base, FunctionalElementVM>();
            foreach (FunctionalElementVM item in _functionalLocationsVisible)
            {
                items[item.Element] = item;
            }
            var visible = elements.Select(e => items.ContainsKey(e) && !(items[e] is LinkedItemVM) ? items[e] : CreateItem(e))
                .Concat(linked.Select(e => items.ContainsKey(e) && items[e] is LinkedItemVM ? items[e] : new LinkedItemVM(this, e)))
                .ToList();

            var layoutMap = new LayoutMap();
            int next = 0;
            foreach (FunctionalElementVM item in visible)
            {
                if (item is LinkedItemVM)
                {
                    int row = next;
                    if (!Page.GetNextAvailableRow(0, 1, ref row))
                    {
                        row = Math.Max(next, Constants.FUNCTIONAL_DIAGRAM_ROWS);
                    }
                    layoutMap.Add(item.Element, row, 0, 1, item.InputNodes, item.OutputNodes);
                    next = row + 1;
                }
                else
                {
                    PageLocation location = item.Element.Properties.MasterLocation.Value;
                    layoutMap.Add(item.Element, location.Row, location.Column, item.Element.GridRowHeight, item.InputNodes, item.OutputNodes);
                }
            }
            _layoutMap = layoutMap;
            _layoutKey++;

            Sync(_functionalLocationsVisible, visible);
            foreach (FunctionalElementVM item in visible)
            {
                item.Update(layoutMap);
            }

            // Each route area gives a channel to every signal passing it, in the order of the lines.
            var connectionVMs = connections.Select(c => _connections.FirstOrDefault(vm => vm.Connection == c) ?? new ConnectionVM(this, c)).ToList();
            Sync(_connections, connectionVMs);
            var routes = connections.ToDictionary(c => c, c => layoutMap.GetRouteInfos(c.Output, c.Input));
            foreach (RouteAreaVM area in _routeAreas)
            {
                area.AssignChannels(connections.Where(c => routes[c].Any(r => r.Entry.AreaTo == area.Index)).Select(c => c.Output));
            }
            Guid channelAssignmentKey = Guid.NewGuid();
            foreach (ConnectionVM connection in connectionVMs)
            {
                connection.Update(layoutMap, _layoutKey, routes[connection.Connection], channelAssignmentKey);
            }

            // The terrain is worked out again only when what lies on it changed.
            Rect[] objects = visible.Select(item => layoutMap.GetItemLayout(item.Element)).ToArray();
            if (!_terrainObjects.SequenceEqual(objects))
            {
                _terrainObjects.CopyFrom(objects);
            }
            LineList[] lines = connectionVMs.Select(c => c.Path).ToArray();
            if (_terrainLines.Count != lines.Length || _terrainLines.Zip(lines, (a, b) => a.SequenceEqual(b)).Contains(false))
            {
                _terrainLines.CopyFrom(lines);
            }

            RaisePropertyChanged(() => LayoutMap);
            RaisePropertyChanged(() => Width);
            RaisePropertyChanged(() => Height);
            RaisePropertyChanged(() => Title);
        }

        /// <summary>
        /// Moves the item's element by the offset dragged, to the cell nearest to where it was
        /// dropped; the project refuses a cell taken or off the page.
        /// </summary>
        internal void MoveElement(FunctionalElementVM item, Point offset)
        {
            int row, column;
            _layoutMap.GetNearestCell(new Point(item.X + offset.X, item.Y + offset.Y), out row, out column);
            _project.MoveFunctionalElement(item.Element, new PageLocation(Page, row, column));
        }

        /// <summary>
        /// Connects the output node to the input node; when the wiring rules refuse it, an alert
        /// tells why ("Connection error: …").
        /// </summary>
        internal void Connect(OutputNode output, InputNode input)
        {
            ConnectionErrorType error = _project.Connect(output, input);
            if (error == ConnectionErrorType.OK)
            {
                MessengerInstance.Send(new ConnectionsChangedMessage());
            }
            else
            {
                ShowDialog(new AlertVM(new FormatTextVM(new KeyTextVM(TextKey.CONNECTIONERROR_FORMAT), TextVM.FromConnectionErrorType(error))));
            }
        }

        /// <summary>Stops following the project.</summary>
        public override void Cleanup()
        {
            foreach (INotifyCollectionChanged collection in WatchedCollections)
            {
                collection.CollectionChanged -= Project_CollectionChanged;
            }
            foreach (Model.Element.Base element in _watchedElements)
            {
                element.Updated -= Element_Updated;
            }
            _watchedElements.Clear();
            base.Cleanup();
        }

        private bool IsOnThisPage(Model.Element.Base element)
        {
            Location location = element.Properties.MasterLocation;
            return location != null && location.Value != null && location.Value.Page == Page;
        }

        private static bool IsVisible(Node node)
        {
            return node.Visibility == NodeVisibility.Visible;
        }

        /// <summary>Inputs, safety outputs and blocks are shown on the pages.</summary>
        private static bool IsShown(Model.Element.Base element)
        {
            return element is Model.Element.Input || element is Model.Element.VirtualNonSafetyInput
                || element is Model.Element.SafetyOutput || element is Model.Element.Block;
        }

        private FunctionalElementVM CreateItem(Model.Element.Base element)
        {
            if (element is Model.Element.SafetyOutput)
            {
                return new SafetyOutputVM(this, (Model.Element.SafetyOutput)element);
            }
            if (element is Model.Element.Block)
            {
                return new FunctionBlockVM(this, (Model.Element.Block)element);
            }
            return new InputVM(this, element);
        }

        /// <summary>Follows every element's changes (a move, a new name, a node's count), wherever it stands.</summary>
        private void WatchElements()
        {
            foreach (Model.Element.Base element in _watchedElements)
            {
                element.Updated -= Element_Updated;
            }
            _watchedElements.Clear();
            _watchedElements.AddRange(_project.Elements);
            foreach (Model.Element.Base element in _watchedElements)
            {
                element.Updated += Element_Updated;
            }
        }

        /// <summary>Makes the collection hold the items given, in order, keeping those it holds already.</summary>
        private static void Sync<T>(ObservableCollection<T> collection, IList<T> items)
        {
            foreach (T item in collection.Except(items).ToArray())
            {
                collection.Remove(item);
            }
            for (int index = 0; index < items.Count; index++)
            {
                int current = collection.IndexOf(items[index]);
                if (current < 0)
                {
                    collection.Insert(index, items[index]);
                }
                else if (current != index)
                {
                    collection.Move(current, index);
                }
            }
        }

        private void Project_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void Element_Updated(object sender, EventArgs e)
        {
            Refresh();
        }

        #endregion Methods
    }
}
