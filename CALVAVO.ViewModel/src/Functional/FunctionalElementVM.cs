namespace CALVAVO.ViewModel.Functional
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using CALVAVO.Common.Geometry;
    using CALVAVO.Model.Property;
    using CALVAVO.ViewModel.Command;
    using CALVAVO.ViewModel.Functional.Block;
    using CALVAVO.ViewModel.Functional.Routing;
    using CALVAVO.ViewModel.Messages;
    using CALVAVO.ViewModel.Text;

    #endregion

    /// <summary>
    /// An item shown on a functional page: an element at its place, with its input points and
    /// output nodes. Clicking it selects the element (SelectItemMessage), double-clicking opens
    /// it for editing (EditObjectMessage), and dragging it moves it.
    /// </summary>
    public abstract class FunctionalElementVM : ViewModelBase
    {
        #region Fields

        private readonly ObservableCollection<InputPointVM> _inputPoints = new ObservableCollection<InputPointVM>();
        private readonly ObservableCollection<OutputPointVM> _outputPoints = new ObservableCollection<OutputPointVM>();
        private StandardCommand _selectCommand;
        private EditModeCommand _editCommand;
        private StandardCommand<Point> _moveCommand;
        private Rect _layout;
        private bool? _liveOn;
        private bool _liveFault;

        #endregion Fields

        #region Constructors

        protected FunctionalElementVM(FunctionalPageVM parent, Model.Element.Base element)
        {
            Parent = parent;
            Element = element;
            MessengerInstance = parent.Messenger;
            MessengerInstance.Register<DeviceStateChangedMessage>(this, OnDeviceStateChanged);
        }

        #endregion Constructors

        #region Properties

        public FunctionalPageVM Parent { get; private set; }

        public Model.Element.Base Element { get; private set; }

        public string Name
        {
            get { return Element.Properties.Name != null ? Element.Properties.Name.Value : string.Empty; }
        }

        /// <summary>The kind of element, e.g. "OR" or "E-stop".</summary>
        public TextVM TypeText
        {
            get { return TextVM.FromElementType(Element.Type); }
        }

        public double X
        {
            get { return _layout.Left; }
        }

        public double Y
        {
            get { return _layout.Top; }
        }

        public double Width
        {
            get { return _layout.Width; }
        }

        public double Height
        {
            get { return _layout.Height; }
        }

        /// <summary>In live mode, whether the controller reports the element on; null out of live mode.</summary>
        public bool? LiveOn
        {
            get { return _liveOn; }
            private set { Set(() => LiveOn, ref _liveOn, value); }
        }

        /// <summary>In live mode, whether the controller reports the element faulted.</summary>
        public bool LiveFault
        {
            get { return _liveFault; }
            private set { Set(() => LiveFault, ref _liveFault, value); }
        }

        /// <summary>The input points on the left edge, placed relative to the item.</summary>
        public ObservableCollection<InputPointVM> InputPoints
        {
            get { return _inputPoints; }
        }

        /// <summary>The output nodes on the right edge, placed relative to the item.</summary>
        public ObservableCollection<OutputPointVM> OutputPoints
        {
            get { return _outputPoints; }
        }

        public ICommand SelectCommand
        {
            get
            {
                if (_selectCommand == null)
                {
                    _selectCommand = new StandardCommand(() => MessengerInstance.Send(new SelectItemMessage(Element)));
                }
                return _selectCommand;
            }
        }

        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    _editCommand = new EditModeCommand(MessengerInstance, () => MessengerInstance.Send(new EditObjectMessage(Element)));
                }
                return _editCommand;
            }
        }

        /// <summary>
        /// Moves the element by the offset dragged, to the nearest cell of the page; a cell taken
        /// or off the page leaves it where it was.
        /// </summary>
        public virtual ICommand MoveCommand
        {
            get
            {
                if (_moveCommand == null)
                {
                    _moveCommand = new StandardCommand<Point>(offset => Parent.MoveElement(this, offset));
                }
                return _moveCommand;
            }
        }

        /// <summary>The input nodes the item shows: those not hidden.</summary>
        internal virtual IEnumerable<InputNode> InputNodes
        {
            get { return Element.Properties.OfType<InputNode>().Where(n => n.Visibility == NodeVisibility.Visible); }
        }

        /// <summary>The output nodes the item shows: those not hidden.</summary>
        internal IEnumerable<OutputNode> OutputNodes
        {
            get { return Element.Properties.OfType<OutputNode>().Where(n => n.Visibility == NodeVisibility.Visible); }
        }

        #endregion Properties

        #region Methods

        /// <summary>Takes the item's place and its points from the page's new layout.</summary>
        internal void Update(LayoutMap layoutMap)
        {
            _layout = layoutMap.GetItemLayout(Element);

            _inputPoints.Clear();
            foreach (InputNode node in InputNodes)
            {
                foreach (OutputNode source in layoutMap.GetInputPointSources(node))
                {
                    _inputPoints.Add(new InputPointVM(node, source, Relative(layoutMap.GetInputPointLayout(node, source))));
                }
            }

            _outputPoints.Clear();
            foreach (OutputNode node in OutputNodes)
            {
                _outputPoints.Add(new OutputPointVM(Parent, node, Relative(layoutMap.GetOutputNodeLayout(node))));
            }

            RaisePropertyChanged(string.Empty);
        }

        /// <summary>Takes the element's live state; a message that is not live clears it.</summary>
        private void OnDeviceStateChanged(DeviceStateChangedMessage message)
        {
            if (!message.IsLive)
            {
                LiveOn = null;
                LiveFault = false;
            }
            else if (message.Element == Element)
            {
                LiveOn = message.BitStateLive;
                LiveFault = message.BitStateFault;
            }
        }

        private Rect Relative(Rect layout)
        {
            return new Rect(layout.Left - _layout.Left, layout.Top - _layout.Top, layout.Width, layout.Height);
        }

        #endregion Methods
    }
}
