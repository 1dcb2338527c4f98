// Stand-in for the safety controller, a device this machine lacks. See README.md, "Stand-ins".
using System;
using System.Linq;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.Model.Services;

namespace CALVAVO.ControllerStandIn
{
    /// <summary>
    /// How the stand-in writes its answers: the answer frame to a request, and the parts of their
    /// payloads in the layout the program reads them in (the Read of each type written here).
    /// </summary>
    internal static class Answers
    {
        /// <summary>The answer to this request; a failure carries no payload</summary>
        public static GaldeNoFrame CreateAnswer(this GaldeNoFrame request, ResultCode result, byte[] payload)
        {
            return new GaldeNoFrame(FrameKind.Answer, request.ServiceType, request.Sequence, result, result == ResultCode.Success ? payload : null);
        }

        public static GaldeNoWriter Version(this GaldeNoWriter writer, SoftwareVersion version)
        {
            return writer.Byte(version.MajorVersion).Byte(version.MinorVersion).UInt16(version.BuildCode);
        }

        /// <summary>Year (ushort), month, day, hour, minute, second</summary>
        public static GaldeNoWriter DateTime(this GaldeNoWriter writer, DateTime value)
        {
            return writer.UInt16((ushort)value.Year).Byte((byte)value.Month).Byte((byte)value.Day)
                .Byte((byte)value.Hour).Byte((byte)value.Minute).Byte((byte)value.Second);
        }

        public static void Write(this DataCmdGSS status, GaldeNoWriter writer)
        {
            writer.Byte(status.XMState).Byte(status.passwordSecured).UInt16(status.ProfileFlags);
        }

        public static void Write(this FaultLogRecord record, GaldeNoWriter writer)
        {
            writer.UInt16(record.FaultNumber)
                  .UInt32((uint)record.Time.TotalSeconds)
                  .Byte((byte)record.GeneralErrorCode)
                  .UInt16((ushort)record.AdvancedErrorCode)
                  .UInt16(record.ObjectIndex)
                  .Byte(record.SourceID);
        }

        public static void Write(this ConfigurationLogRecord record, GaldeNoWriter writer)
        {
            writer.UInt16(record.Order).UInt32(record.CRC).Byte(record.UserNumber).DateTime(record.DateTime).Bool(record.Active).Ascii(record.ConfigurationName);
        }

        /// <summary>A state frame of live mode (layout in LiveMonitorService).</summary>
        public static void Write(this LiveState state, GaldeNoWriter writer)
        {
            writer.Byte((byte)state.ControlMode).UInt32((uint)state.UpTime.TotalSeconds);
            writer.UInt16((ushort)state.Terminals.Length);
            Array.ForEach(state.Terminals, t => writer.Bool(t));
            writer.UInt16((ushort)state.Elements.Length).Bytes(state.Elements);
            writer.UInt16((ushort)state.Connections.Length);
            Array.ForEach(state.Connections, c => writer.Bool(c));
            writer.UInt16((ushort)state.Timers.Count);
            foreach (LiveTimer timer in state.Timers)
            {
                writer.UInt16((ushort)timer.Element).Byte((byte)timer.Type).UInt32((uint)timer.Left.TotalMilliseconds);
            }
            writer.UInt16((ushort)state.LockoutLogRecords.Count);
            foreach (FaultLogRecord record in state.LockoutLogRecords)
            {
                record.Write(writer);
            }
            writer.Byte((byte)state.IsdChannels.Length);
            foreach (IsdChannelInfo channel in state.IsdChannels)
            {
                channel.Write(writer);
            }
            writer.Bool(state.IsdDevice != null);
            if (state.IsdDevice != null)
            {
                WriteUInts(state.IsdDevice, writer);
            }
        }

        /// <summary>The device count as a byte, then the status words in their order in IsdChannelInfo.</summary>
        public static void Write(this IsdChannelInfo channel, GaldeNoWriter writer)
        {
            writer.Byte((byte)channel.Count);
            WriteUInts(channel, writer);
        }

        /// <summary>The uint properties of the ISD data, in the order they are declared.</summary>
        private static void WriteUInts(object data, GaldeNoWriter writer)
        {
            foreach (var property in data.GetType().GetProperties().Where(p => p.PropertyType == typeof(uint)).OrderBy(p => p.MetadataToken))
            {
                writer.UInt32((uint)property.GetValue(data));
            }
        }
    }
}
