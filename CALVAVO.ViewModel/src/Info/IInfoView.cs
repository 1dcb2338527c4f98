using System.Windows.Input;

namespace CALVAVO.ViewModel.Info
{
    /// <summary>
    /// A view model of the info panel, which shows what is selected (SelectedItemsVM.InfoView).
    /// </summary>
    public interface IInfoView
    {
        /// <summary>
        /// Deletes what the panel shows; it cannot execute where that cannot be deleted.
        /// </summary>
        ICommand DeleteCommand { get; }
    }
}
