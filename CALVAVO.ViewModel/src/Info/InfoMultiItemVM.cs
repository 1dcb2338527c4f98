using System.Windows.Input;
using CALVAVO.Common.Collections;
using CALVAVO.ViewModel.Command;

namespace CALVAVO.ViewModel.Info
{
    /// <summary>
    /// Info panel of a selection of several items: how many, and their names. It follows the
    /// selection it is given, so one serves every such selection.
    /// </summary>
    public class InfoMultiItemVM : ViewModelBase, IInfoView
    {
        public InfoMultiItemVM(BulkObservableCollection<object> items)
        {
            Items = items;
        }

        public BulkObservableCollection<object> Items { get; private set; }

        /// <summary>
        /// Never executes: a selection of several items is not deleted from this panel.
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return new StandardCommand(() => { }, () => false); }
        }
    }
}
