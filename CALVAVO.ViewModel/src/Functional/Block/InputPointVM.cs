namespace CALVAVO.ViewModel.Functional.Block
{
    #region Using Directives

    using CALVAVO.Common.Geometry;
    using CALVAVO.Model.Property;

    #endregion

    /// <summary>
    /// One point of an input node on a block or output: where one signal comes in, or, with no
    /// source, the free point a further signal can be connected to (an output node's line is
    /// dropped on it).
    /// </summary>
    public class InputPointVM
    {
        public InputPointVM(InputNode node, OutputNode source, Rect layout)
        {
            Node = node;
            Source = source;
            X = layout.Left;
            Y = layout.Top;
            Size = layout.Width;
        }

        public InputNode Node { get; private set; }

        /// <summary>The output node whose signal comes in here; null for the free point.</summary>
        public OutputNode Source { get; private set; }

        public bool IsFree
        {
            get { return Source == null; }
        }

        /// <summary>The place of the point, relative to its item.</summary>
        public double X { get; private set; }

        public double Y { get; private set; }

        public double Size { get; private set; }
    }
}
