namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// The support dialog, opened by DeviceManagerVM.SupportDialogCommand. What it offers comes
    /// with the diagnostics (issue 14); until then it only closes.
    /// </summary>
    public class SupportDialogVM : DialogBase
    {
    }
}
