using System.Collections.Generic;
using System.Linq;
using CALVAVO.GaldeNo;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// The controller's configuration log as DeviceManagerVM.ConfigLogCommand read it, newest first.
    /// </summary>
    public class ConfigLogVM : DialogBase
    {
        public ConfigLogVM(IEnumerable<ConfigurationLogRecord> records)
        {
            Records = records.ToList();
        }

        public IList<ConfigurationLogRecord> Records { get; private set; }
    }
}
