/*
 * View model for one physical element on the equipment view. It holds the element, a selection
 * flag the view binds to, and two commands that send messages naming the element over the view
 * model's messenger.
 */
namespace CALVAVO.ViewModel.Equipment
{
    #region Using Directives

    using System.Windows.Input;
    using CALVAVO.ViewModel.Command;
    using CALVAVO.ViewModel.Messages;

    #endregion

    /// <summary>
    /// An input or output shown on its module. Clicking it selects the element
    /// (SelectItemMessage), double-clicking opens it for editing (EditObjectMessage).
    /// </summary>
    public class EquipmentElementVM : ViewModelBase
    {
        #region Fields

        private bool _isSelectedItem;
        private ICommand _selectCommand;
        private ICommand _editCommand;

        #endregion Fields

        #region Constructors

        public EquipmentElementVM(Model.Element.Physical element)
        {
            Element = element;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public Model.Element.Physical Element { get; private set; }

        /// <summary>Whether the element is in the selection (SelectionChangedMessage).</summary>
        public bool IsSelectedItem
        {
            get { return _isSelectedItem; }
            set { Set(() => IsSelectedItem, ref _isSelectedItem, value); }
        }

        public ICommand SelectCommand
        {
            get
            {
                if (_selectCommand == null)
                {
                    // Made once on first read and reused; sending the message is all it does,
                    // whoever receives it.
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
                    // The sending is wrapped in EditModeCommand, which is given the messenger too.
                    _editCommand = new EditModeCommand(MessengerInstance, () => MessengerInstance.Send(new EditObjectMessage(Element)));
                }
                return _editCommand;
            }
        }

        #endregion Properties
    }
}
