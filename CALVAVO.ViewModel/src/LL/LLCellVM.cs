using CALVAVO.Model;

namespace CALVAVO.ViewModel.LL
{
    /// <summary>
    /// A wire piece of a ladder rung where it branches, at its cell of the rung's grid.
    /// </summary>
    public class LLCellVM : ViewModelBase
    {
        public LLCellVM(LadderCellType cellType, int row, int column)
        {
            CellType = cellType;
            Row = row;
            Column = column;
        }

        public LadderCellType CellType { get; private set; }

        public int Row { get; private set; }

        public int Column { get; private set; }

        /// <summary>
        /// The cell's width as LLCellType2Image takes it: the symbol's 40 pixels and the 15 of
        /// the name row (LLDynamicGrid's rows are as high).
        /// </summary>
        public int Width
        {
            get { return 55; }
        }
    }
}
