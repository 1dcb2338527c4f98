using CALVAVO.Common.Collections;

namespace CALVAVO.ViewModel.Messages
{
    /// <summary>
    /// Tells that the selection changed; the collection is the live selection, not a copy.
    /// </summary>
    public class SelectionChangedMessage
    {
        public SelectionChangedMessage(BulkObservableCollection<object> selectedItems)
        {
            SelectedItems = selectedItems;
        }

        public BulkObservableCollection<object> SelectedItems { get; private set; }
    }
}
