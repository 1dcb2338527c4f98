namespace CALVAVO.Model.Functional
{
    #region Using Directives

    using System;
    using System.Linq;

    #endregion

    /// <summary>One page of the functional view; pages are numbered from 1.</summary>
    public class Page
    {
        private readonly int _Number;

        public Page(int number)
        {
            if (number < 1)
            {
                throw new ArgumentOutOfRangeException("number");
            }
            _Number = number;
        }

        public int Number
        {
            get { return _Number; }
        }

        /// <summary>The project whose FunctionalPages hold this page; null while it is in none.</summary>
        public Project Project { get; internal set; }

        /// <summary>
        /// Finds the first row, from row on, where rowHeight rows of the column are free and
        /// within the page, and sets row to it. False (row unchanged) when there is none.
        /// </summary>
        public bool GetNextAvailableRow(int column, int rowHeight, ref int row)
        {
            for (int candidate = Math.Max(row, 0); candidate + rowHeight <= Constants.FUNCTIONAL_DIAGRAM_ROWS; candidate++)
            {
                if (IsFree(column, candidate, rowHeight, null))
                {
                    row = candidate;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether rowHeight rows from row on in the column lie within the page and hold no element
        /// but the one excepted (null: none). An element takes its GridRowHeight rows from its
        /// location's row down.
        /// </summary>
        internal bool IsFree(int column, int row, int rowHeight, Element.Base except)
        {
            if (column < 0 || column >= Constants.FUNCTIONAL_DIAGRAM_COLUMNS || row < 0 || row + rowHeight > Constants.FUNCTIONAL_DIAGRAM_ROWS)
            {
                return false;
            }
            if (Project == null)
            {
                return true;
            }
            return !Project.Elements.Any(element =>
            {
                Property.Location location = element.Properties.MasterLocation;
                return element != except && location != null && location.Value != null && location.Value.Page == this
                    && location.Value.Column == column
                    && location.Value.Row < row + rowHeight && row < location.Value.Row + element.GridRowHeight;
            });
        }
    }

    /// <summary>A place on a functional page; equal when page and grid cell are equal.</summary>
    public class PageLocation : IEquatable<PageLocation>
    {
        public PageLocation(Page page, int row, int column)
        {
            Page = page;
            Row = row;
            Column = column;
        }

        public Page Page { get; private set; }

        public int Row { get; private set; }

        public int Column { get; private set; }

        public bool Equals(PageLocation other)
        {
            return other != null && other.Page.Number == Page.Number && other.Row == Row && other.Column == Column;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PageLocation);
        }

        public override int GetHashCode()
        {
            return (Page.Number * 397 + Row) * 397 + Column;
        }
    }

    /// <summary>A functional connection from one element's output node to another's input node.</summary>
    public class Connection
    {
        public Connection(Property.OutputNode output, Property.InputNode input)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            Output = output;
            Input = input;
        }

        public Property.OutputNode Output { get; private set; }

        public Property.InputNode Input { get; private set; }
    }
}
