using System.Collections.Generic;
using System.Linq;
using CALVAVO.GaldeNo;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// The controller's fault log as DeviceManagerVM.FaultLogCommand read it, newest first.
    /// </summary>
    public class FaultLogVM : DialogBase
    {
        public FaultLogVM(IEnumerable<FaultLogRecord> records)
        {
            Records = records.Select(r => new FaultLogRecordVM(r)).ToList();
        }

        public IList<FaultLogRecordVM> Records { get; private set; }
    }

    /// <summary>
    /// One fault log row: the record, with its error type and description as texts.
    /// </summary>
    public class FaultLogRecordVM
    {
        public FaultLogRecordVM(FaultLogRecord record)
        {
            Record = record;
        }

        public FaultLogRecord Record { get; private set; }

        public TextVM ErrorType
        {
            get { return TextVM.FromGeneralErrorCodeType(Record.GeneralErrorCode); }
        }

        public TextVM Description
        {
            get { return TextVM.FromAdvancedErrorCodeType(Record.AdvancedErrorCode); }
        }
    }
}
