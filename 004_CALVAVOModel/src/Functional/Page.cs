namespace CALVAVO.Model.Functional
{
    #region Using Directives

    using System;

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
