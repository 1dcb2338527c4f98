using CALVAVO.Language;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// The alert that inverted logic was created (InvertedLogicCreatedMessage).
    /// </summary>
    public class AlertInvertedLogicVM : AlertVM
    {
        public AlertInvertedLogicVM()
            : base(new KeyTextVM(TextKey.ALERT_INVERTED_LOGIC))
        {
            HeaderText = new KeyTextVM(TextKey.ALERT_INVERTED_LOGIC_HEADER);
        }
    }
}
