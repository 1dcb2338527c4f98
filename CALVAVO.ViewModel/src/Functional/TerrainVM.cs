namespace CALVAVO.ViewModel.Functional
{
    #region Using Directives

    using System.Collections.Generic;

    #endregion

    /// <summary>
    /// Shows a terrain: its cells in rows of Columns, each a square of the terrain's CellSize,
    /// coloured by what lies on them. The cells are read again whenever the terrain changes.
    /// </summary>
    public class TerrainVM : ViewModelBase
    {
        private readonly Terrain _terrain;

        public TerrainVM(Terrain terrain)
        {
            _terrain = terrain;
            _terrain.Changed += (sender, e) => RaisePropertyChanged(() => Cells);
        }

        public int Columns
        {
            get { return _terrain.Columns; }
        }

        public double Width
        {
            get { return _terrain.Columns * _terrain.CellSize; }
        }

        public double Height
        {
            get { return _terrain.Rows * _terrain.CellSize; }
        }

        public IList<TerrainCell> Cells
        {
            get { return _terrain.Cells; }
        }
    }
}
