using System.Windows.Input;
using CALVAVO.Common.Collections;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// A table of key/value rows with a row of buttons. The caller fills both collections, which
    /// may still change while the dialog shows, and gives one of the commands the dialog's Close.
    /// </summary>
    public class KVPGridDialogVM : DialogBase
    {
        private TextVM _header;

        public KVPGridDialogVM(BulkObservableCollection<KVPInfo> items, BulkObservableCollection<ICommand> commands)
        {
            Items = items;
            Commands = commands;
        }

        public BulkObservableCollection<KVPInfo> Items { get; private set; }

        public BulkObservableCollection<ICommand> Commands { get; private set; }

        /// <summary>
        /// The title over the table; null for none.
        /// </summary>
        public TextVM Header
        {
            get { return _header; }
            set { Set(() => Header, ref _header, value); }
        }
    }
}
