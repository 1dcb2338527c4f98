namespace CALVAVO.ViewModel.Functional
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;
    using GalaSoft.MvvmLight.Messaging;
    using CALVAVO.Model;
    using CALVAVO.Model.Functional;
    using CALVAVO.Model.Property;
    using CALVAVO.ViewModel.Command;
    using CALVAVO.ViewModel.Dialogs.EditProperties;
    using CALVAVO.ViewModel.Text;

    #endregion

    /// <summary>
    /// Adds a logic or function block to a page: one command per kind of block (AddCommands,
    /// labelled with the kind). The block is placed at the first free place from the cell given
    /// (column x, row y) down that column, else down the block columns from the top; a kind can be
    /// added only while the project takes it and the page has such a place. The edit dialog of the
    /// new block opens; saving it adds the block.
    /// </summary>
    public class AddFunctionalElementVM : ViewModelBase
    {
        #region Fields

        private readonly Project _project;
        private readonly Page _page;
        private readonly int _column;
        private readonly int _row;
        private readonly List<StandardCommand> _addCommands;

        #endregion Fields

        #region Constructors

        public AddFunctionalElementVM(Project project, Page page, int x, int y, IMessenger messenger = null)
        {
            if (messenger != null)
            {
                MessengerInstance = messenger;
            }
            _project = project;
            _page = page;
            _column = x;
            _row = y;
            _addCommands = project.QueryAddableFunctionalElements().Select(r => r.Value)
                .Select(descriptor => new StandardCommand(() => Add(descriptor), () => CanAdd(descriptor)) { Label = TextVM.FromElementDescriptor(descriptor) })
                .ToList();
        }

        #endregion Constructors

        #region Properties

        public IEnumerable<StandardCommand> AddCommands
        {
            get { return _addCommands; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Opens the edit dialog for a new block of the kind, whose save adds the block; null when
        /// the project takes no more or the page has no place for it.
        /// </summary>
        public EditPropertiesVM Add(BlockElementDescriptor descriptor)
        {
            if (!CanAdd(descriptor))
            {
                return null;
            }
            Owner properties = _project.CreateDefaultBlockProperties(descriptor);
            properties.MasterLocation.Value = FindPlace();
            var editor = new EditPropertiesVM(_project, properties, p => _project.AddNewFunctionalBlock(descriptor, p), descriptor.ElementType);
            editor.Show();
            return editor;
        }

        private bool CanAdd(BlockElementDescriptor descriptor)
        {
            return _project.QueryAddableFunctionalElements().Any(r => r.Value == descriptor && r.IsAvailable) && FindPlace() != null;
        }

        private PageLocation FindPlace()
        {
            IEnumerable<int> columns = new[] { _column }.Concat(Enumerable.Range(1, Constants.FUNCTIONAL_DIAGRAM_COLUMNS - 2));
            foreach (int column in columns)
            {
                int row = column == _column ? _row : 0;
                if (_page.GetNextAvailableRow(column, Model.Element.Block.GRID_ROW_HEIGHT, ref row))
                {
                    return new PageLocation(_page, row, column);
                }
            }
            return null;
        }

        #endregion Methods
    }
}
