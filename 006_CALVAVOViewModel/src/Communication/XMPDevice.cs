// The XM memory card's programmer, as DeviceManagerVM uses it. The card side is not written yet
// (issue 14): XMMonitor finds no programmer, so no card is ever plugged in and every card command
// stays disabled; were one called, XMPDevice's jobs fail at once with "no card".
using System;
using System.ComponentModel;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.Model.Property;
using CALVAVO.Model.Services;
using static CALVAVO.XM.ScConfigH;

namespace CALVAVO.ViewModel.Communication
{
    /// <summary>Watches for the card programmer; Programmer is null while there is none.</summary>
    public class XMMonitor : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public XMProgrammer Programmer
        {
            get { return null; }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The card programmer and the card in it.</summary>
    public class XMProgrammer
    {
        public event EventHandler CardPluggedInChanged;

        public bool CardPluggedIn { get; private set; }

        public bool IsLocked { get; private set; }

        public bool HasConfig { get; private set; }

        public bool IsSupported { get; private set; }

        public bool IsNotValidCrc { get; private set; }
    }

    /// <summary>The jobs on a card: read, write, lock and unlock, dump and write an image.</summary>
    public class XMPDevice
    {
        public CommProgress<Tuple<BinaryProject, SC_Network_Configuration_t?>> Read(XMProgrammer programmer)
        {
            return NoCard<Tuple<BinaryProject, SC_Network_Configuration_t?>>();
        }

        public CommProgress<object> Write(XMProgrammer programmer, RootVM rootVM)
        {
            return NoCard<object>();
        }

        public CommProgress<object> SetLockedState(XMProgrammer programmer, bool locked)
        {
            return NoCard<object>();
        }

        public CommProgress<byte[]> ReadAllData(XMProgrammer programmer)
        {
            return NoCard<byte[]>();
        }

        public CommProgress<object> WriteAllData(XMProgrammer programmer, byte[] data)
        {
            return NoCard<object>();
        }

        /// <summary>Puts the card's network settings into the properties.</summary>
        public void ApplyXMPNetworkSettings(Owner owner, SC_Network_Configuration_t networkConfiguration)
        {
            throw new NotSupportedException("Reading the XM card is not written yet (issue 14)");
        }

        private static CommProgress<T> NoCard<T>()
        {
            return CommProgress<T>.Start(p =>
            {
                throw new ServiceFailureException(new ServiceCompletionInfo(ServiceType.SERVICE_UNKNOWN, ServiceCompletionType.COMMUNICATION_FAILURE, ResultCode.ConnectionAborted));
            });
        }
    }
}
