namespace CALVAVO.Model.Services
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CALVAVO.GaldeNo;

    #endregion

    /// <summary>
    /// The status of one ISD chain, as the live connection reports it in the state frames (see
    /// LiveMonitorService) and IsdPageVM reads it: a bit per device in each status word, and the
    /// chain's series status.
    /// </summary>
    public class IsdChannelInfo
    {
        /// <summary>The number of devices on the chain.</summary>
        public int Count { get; set; }

        public uint OnOffStatus { get; set; }

        public uint ResetStatus { get; set; }

        public uint MarginalStatus { get; set; }

        public uint AlertStatus { get; set; }

        public uint FaultStatus { get; set; }

        public uint ActuatorRecognized { get; set; }

        public uint SeriesStatus { get; set; }

        public IsdChannelInfo CreateCopy()
        {
            return (IsdChannelInfo)MemberwiseClone();
        }

        /// <summary>The device count as a byte, then the status words in their order here.</summary>
        public static IsdChannelInfo Read(GaldeNoReader reader)
        {
            int count = reader.Byte();
            IsdChannelInfo info = IsdUInts.Read<IsdChannelInfo>(reader);
            info.Count = count;
            return info;
        }
    }

    /// <summary>Reads the uint properties of the ISD data, in the order they are declared.</summary>
    internal static class IsdUInts
    {
        private static IEnumerable<System.Reflection.PropertyInfo> Properties(Type type)
        {
            return type.GetProperties().Where(p => p.PropertyType == typeof(uint)).OrderBy(p => p.MetadataToken);
        }

        public static T Read<T>(GaldeNoReader reader) where T : new()
        {
            var data = new T();
            foreach (var property in Properties(typeof(T)))
            {
                property.SetValue(data, reader.UInt32());
            }
            return data;
        }
    }

    /// <summary>The detail status of one ISD device, as its diagnostic data gives it.</summary>
    public class IsdDeviceInfo
    {
        public uint Channel { get; set; }
        public uint DeviceOffset { get; set; }
        public uint DeviceId { get; set; }

        public uint EF { get; set; }
        public uint RES { get; set; }
        public uint BE { get; set; }
        public uint CE { get; set; }
        public uint FB { get; set; }
        public uint BB { get; set; }
        public uint RB { get; set; }
        public uint QS { get; set; }
        public uint E2 { get; set; }
        public uint E1 { get; set; }
        public uint LS { get; set; }
        public uint UW { get; set; }
        public uint UF { get; set; }
        public uint Q2 { get; set; }
        public uint Q1 { get; set; }
        public uint MF { get; set; }
        public uint MQ { get; set; }
        public uint MS { get; set; }
        public uint RS { get; set; }
        public uint HC { get; set; }
        public uint RemTeach { get; set; }
        public uint CounterBB { get; set; }
        public uint CounterQ { get; set; }
        public uint CounterVu { get; set; }

        public uint CompanyRec { get; set; }
        public uint RFIDExp { get; set; }
        public uint RFIDRec { get; set; }
        public uint CompanyExp { get; set; }
        public uint SRFErrorA { get; set; }
        public uint SRFErrorB { get; set; }

        public uint ADC_Dist { get; set; }
        public uint ADC_Temp { get; set; }
        public uint ADC_Supply { get; set; }
    }

    public class StateChangedIsdChannelsEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The status of the ISD chains: ChannelReceived 1 gives every chain, 2 chains 1 to 4 and
    /// 3 chains 5 to 8 (ChannelInfos in chain order).
    /// </summary>
    public class StateChangedIsdChannels4EventArgs : EventArgs
    {
        public StateChangedIsdChannels4EventArgs(int channelReceived, IEnumerable<IsdChannelInfo> channelInfos)
        {
            ChannelReceived = channelReceived;
            ChannelInfos = channelInfos;
        }

        public int ChannelReceived { get; private set; }

        public IEnumerable<IsdChannelInfo> ChannelInfos { get; private set; }
    }

    public class StateChangedIsdChainInfoEventArgs : EventArgs
    {
    }

    public class StateChangedIsdDeviceEventArgs : EventArgs
    {
        public StateChangedIsdDeviceEventArgs(IsdDeviceInfo deviceInfo)
        {
            DeviceInfo = deviceInfo;
        }

        public IsdDeviceInfo DeviceInfo { get; private set; }
    }
}
