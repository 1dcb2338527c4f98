/*
 * Holds one TextVM behind a property that only subclasses can replace, with each change passed
 * through Set.
 */
using log4net.Layout.Pattern;
using CALVAVO.Language;

namespace CALVAVO.ViewModel.Text
{
    public abstract class MutableTextVM : ViewModelBase
    {
        private TextVM _text;
        public TextVM Text
        {
            get { return _text; }
            protected set
            {
                Set(() => this.Text, ref _text, value);
            }
        }
    }
}
