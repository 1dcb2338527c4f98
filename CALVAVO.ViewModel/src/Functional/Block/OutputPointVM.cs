namespace CALVAVO.ViewModel.Functional.Block
{
    #region Using Directives

    using System.Windows.Input;
    using CALVAVO.Common.Geometry;
    using CALVAVO.Model.Property;
    using CALVAVO.ViewModel.Command;

    #endregion

    /// <summary>
    /// An output node of an element on a functional page. A line dragged from it and dropped on
    /// an input point asks for a connection (ConnectCommand, with the input point).
    /// </summary>
    public class OutputPointVM
    {
        private readonly FunctionalPageVM _page;
        private StandardCommand<object> _connectCommand;

        public OutputPointVM(FunctionalPageVM page, OutputNode node, Rect layout)
        {
            _page = page;
            Node = node;
            X = layout.Left;
            Y = layout.Top;
            Size = layout.Width;
        }

        public OutputNode Node { get; private set; }

        /// <summary>The place of the node, relative to its item.</summary>
        public double X { get; private set; }

        public double Y { get; private set; }

        public double Size { get; private set; }

        /// <summary>
        /// Connects this node to the node of the input point given (an InputPointVM); anything
        /// else is ignored. A connection the wiring rules refuse is told in an alert.
        /// </summary>
        public ICommand ConnectCommand
        {
            get
            {
                if (_connectCommand == null)
                {
                    _connectCommand = new StandardCommand<object>(target =>
                    {
                        var point = target as InputPointVM;
                        if (point != null)
                        {
                            _page.Connect(Node, point.Node);
                        }
                    });
                }
                return _connectCommand;
            }
        }
    }
}
