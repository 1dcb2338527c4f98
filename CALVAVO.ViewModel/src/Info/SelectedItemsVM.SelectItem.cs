using System.Collections;
using System.Linq;
using CALVAVO.ViewModel.Messages;

namespace CALVAVO.ViewModel.Info
{
    public partial class SelectedItemsVM
    {
        /// <summary>
        /// The item becomes the whole selection; an item that is a collection puts its items in
        /// the selection instead. Like UnselectItem, a null item is ignored, and a selection equal
        /// to the one held raises no change.
        /// </summary>
        private void SelectItem(SelectItemMessage message)
        {
            if (_log.IsInfoEnabled)
            {
                _log.InfoFormat("Select({0})", message.Item);
            }

            if (message.Item == null)
            {
                return;
            }

            var collection = message.Item as ICollection;
            object[] items = collection != null ? collection.Cast<object>().ToArray() : new[] { message.Item };
            if (!SelectedItems.SequenceEqual(items))
            {
                SelectedItems.CopyFrom(items);
            }
        }
    }
}
